/*
 * Static facade over one InputKeys instance that holds the current InputConfiguration. It reads
 * the key arrays bound to each game action, rebinds keys and axes, and saves the configuration as
 * JSON under a key built from the controller type and name. Rebinding a key or axis that some
 * action already uses swaps the two bindings instead of duplicating one. It also exposes music,
 * sound, mute and don't-ask flags: music and sound are stored in the prefs container and saved
 * through PlayerData, and the music, sound and mute setters fire the volume-changed events.
 */
using System;
using System.Linq;
using UnityEngine;
using EventExtensions;
using MIVEFEN.LitJson;
using Random = UnityEngine.Random;

public static class Options {

    public static Action onSetConfigurations;

    /// <summary>
    /// Every static member works on this single instance.
    /// </summary>
    private static InputKeys inputKeys = new InputKeys();

    public static event EventExtensions.EventDelegate MusicVolumeChangedEvent;

    public static event EventExtensions.EventDelegate SoundVolumeChangedEvent;



    /// <summary>
    /// With a gamepad enabled, returns the action's full array; otherwise Back yields a new array
    /// holding only Escape and every other action gets an empty array.
    /// </summary>
    public static KeyCode[] GetKeys(GameInputKey key) {

        if (Global.gamePadEnabled) {
            return inputKeys[key];
        } else {
            if (key == GameInputKey.Back) {
                return new KeyCode[] { KeyCode.Escape };
            }
        }

        return new KeyCode[0];
    }

    public static InputConfiguration GetConfiguration() {
        return inputKeys.configuration;
    }

    /// <summary>
    /// Slot 0 of each action's array is the keyboard key and slot 1 the joystick key, matching what
    /// SetKeyKeyboard and SetKeyJoystick write.
    /// </summary>
    public static KeyCode GetKeyKeyboard(GameInputKey key) {
        return inputKeys[key][0];
    }

    public static KeyCode GetKeyJoystick(GameInputKey key) {
        // Picks the first bound key whose enum name contains Joystick; if there is none,
        // FirstOrDefault yields the default KeyCode value.
        return inputKeys[key].FirstOrDefault(x => x.ToString().Contains("Joystick"));
    }

    /// <summary>
    /// Listeners run before the new configuration is saved; Save writes to the same prefs key
    /// without notifying them.
    /// </summary>
    public static void SetConfiguration(InputConfiguration configuration) {
        inputKeys.configuration = configuration;

        if (onSetConfigurations != null) {
            onSetConfigurations();
        }

        PlayerPrefsController.prefsContainer.SavePadConfiguration("PadConfiguration" + MultiPadController.controllerType + MultiPadController.controllerName, inputKeys.GetSaveString());
    }


    public static void Save() {
        PlayerPrefsController.prefsContainer.SavePadConfiguration("PadConfiguration" + MultiPadController.controllerType + MultiPadController.controllerName, inputKeys.GetSaveString());
    }


    /// <summary>
    /// An unused key goes straight into slot 0. A key already in use is located by GetGameKey, and
    /// the slot-0 keys of the two actions are swapped. Example: Shoot holds Space and Accept holds
    /// Return; SetKeyKeyboard(Accept, Space) finds Shoot and calls SwapKeys(Space, Return), leaving
    /// Shoot with Return and Accept with Space. Neither this method nor SetKeyJoystick saves or
    /// calls onSetConfigurations.
    /// </summary>
    public static void SetKeyKeyboard(GameInputKey key, KeyCode keyCode) {
        if (!IsKeyBound(keyCode)) {

            inputKeys[key][0] = keyCode;

        } else {
            GameInputKey? gameKey = inputKeys.GetGameKey(keyCode);
            if (gameKey != null) {
                Options.SwapKeys(inputKeys[(GameInputKey) gameKey][0], inputKeys[key][0]);
            }
        }
    }

    /// <summary>
    /// Same rules as SetKeyKeyboard, applied to slot 1 of each array.
    /// </summary>
    public static void SetKeyJoystick(GameInputKey key, KeyCode keyCode) {
        if (!IsKeyBound(keyCode)) {

            inputKeys[key][1] = keyCode;

        } else {
            GameInputKey? gameKey = inputKeys.GetGameKey(keyCode);
            if (gameKey != null) {
                Options.SwapKeys(inputKeys[(GameInputKey) gameKey][1], inputKeys[key][1]);
            }
        }
    }

    public static bool IsKeyBound(KeyCode keyCode) {
        return inputKeys.IsKeyBound(keyCode);
    }

    public static void SwapKeys(KeyCode key1, KeyCode key2) {
        inputKeys.SwapKeys(key1, key2);
    }

    public static void SwapAxises(InputAxis axis1, InputAxis? axis2) {
        inputKeys.SwapAxises(axis1, axis2);
    }

    public static void Reset() {
        ResetInput();
    }

    public static void ResetInput() {
        inputKeys.Reset();
    }

    /// <summary>
    /// Trace: AimX uses axis A and Move uses B; SetAxis(AimX, B) finds B bound to Move and swaps,
    /// leaving AimX with B and Move with A. Listeners are notified in both branches, but nothing is
    /// saved here.
    /// </summary>
    public static void SetAxis(GameInputAxis gameAxis, InputAxis inputAxis) {
        if (!Options.IsAxisBound(inputAxis)) {
            // not bound keys, simple set game axis
            Options.inputKeys.configuration.SetInputAxis(gameAxis, inputAxis);
        } else {
            GameInputAxis? bindedGameAxis = inputKeys.GetGameAxis(inputAxis);
            if (bindedGameAxis != null) {
                // swap
                Options.SwapAxises(inputKeys.configuration.GetInputAxis(gameAxis), inputKeys.configuration.GetInputAxis(bindedGameAxis));
            }
        }

        // check null
        if (onSetConfigurations != null) {
            onSetConfigurations();
        }
    }

    public static bool IsAxisBound(InputAxis inputAxis) {
        return inputKeys.IsAxisBound(inputAxis);
    }

    public static bool musicOn {
        get { return PlayerPrefsController.prefsContainer.musicEnabled; }
        set {
            PlayerPrefsController.prefsContainer.musicEnabled = value;
            PlayerData.Save();
            MusicVolumeChangedEvent.Fire();
        }
    }

    public static bool soundOn {
        get { return PlayerPrefsController.prefsContainer.soundEnabled; }
        set {
            PlayerPrefsController.prefsContainer.soundEnabled = value;
            PlayerData.Save();
            SoundVolumeChangedEvent.Fire();
        }
    }


    private static bool mute;

    /// <summary>
    /// Kept only in memory, unlike musicOn and soundOn; setting it fires both volume events even
    /// when the value is unchanged.
    /// </summary>
    public static bool Mute {
        get { return mute; }
        set {
            mute = value;
            MusicVolumeChangedEvent.Fire();
            SoundVolumeChangedEvent.Fire();
        }
    } 



    /// <summary>
    /// Stored in PlayerPrefs as 0 or 1 under its own key; any nonzero stored value reads as true,
    /// and the setter saves PlayerPrefs at once.
    /// </summary>
    public static bool dontaskOn {
        get { return PlayerPrefs.GetInt("dontAskMe1", 0) == 0 ? false : true; }
        set {
            var dontaskOnInt = value ? 1 : 0;
            PlayerPrefs.SetInt("dontAskMe1", dontaskOnInt);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Maps each GameInputKey to a key array inside configuration and each GameInputAxis to an
    /// InputAxis, and reports which action or game axis a binding belongs to.
    /// </summary>
    public class InputKeys {

        public InputConfiguration configuration;

        public int version = 1;

        public InputKeys() {

        }

        /// <summary>
        /// Returns the configuration's array for one of the nine listed actions; any other value
        /// gets a new empty array, where reading or writing slot 0 throws IndexOutOfRangeException.
        /// </summary>
        public KeyCode[] this[GameInputKey key] {

            get {
                switch (key) {
                    case GameInputKey.Back:
                        return configuration.backKeys;
                    case GameInputKey.Accept:
                        return configuration.acceptKeys;
                    case GameInputKey.Shoot:
                        return configuration.shootKeys;
                    case GameInputKey.Zoom:
                        return configuration.zoomKeys;
                    case GameInputKey.LifeDetection:
                        return configuration.lifeDetectionKeys;
                    case GameInputKey.Pause:
                        return configuration.pauseKeys;
                    case GameInputKey.ItemCrystal:
                        return configuration.itemCrystalKeys;
                    case GameInputKey.ItemGrenade:
                        return configuration.itemGrenadeKeys;
                    case GameInputKey.ItemRecharger:
                        return configuration.itemRechargerKeys;
                    default:
                        return new KeyCode[0];
                }
            }
        }

        public bool IsAxisBound(InputAxis inputAxis) {

            return IsAxisBound(GameInputAxis.AimX, inputAxis) || IsAxisBound(GameInputAxis.AimY, inputAxis) || IsAxisBound(GameInputAxis.Move, inputAxis) || IsAxisBound(GameInputAxis.Zoom, inputAxis);
        }

        public bool IsKeyBound(KeyCode keyCode) {

            // Every action, Pause included, is checked, so a key on any action counts as bound.
            return IsKeyBound(GameInputKey.Back, keyCode) || IsKeyBound(GameInputKey.Accept, keyCode) || IsKeyBound(GameInputKey.Shoot, keyCode) || IsKeyBound(GameInputKey.Zoom, keyCode)
                || IsKeyBound(GameInputKey.LifeDetection, keyCode) || IsKeyBound(GameInputKey.Pause, keyCode) || IsKeyBound(GameInputKey.ItemCrystal, keyCode) || IsKeyBound(GameInputKey.ItemGrenade, keyCode) || IsKeyBound(GameInputKey.ItemRecharger, keyCode);
        }

        public bool IsAxisBound(GameInputAxis gameAxis, InputAxis inputAxis) {
            if (configuration.GetInputAxis(gameAxis) == inputAxis) {
                return true;
            }
            return false;
        }

        public bool IsKeyBound(GameInputKey key, KeyCode keyCode) {
            foreach (KeyCode i in this[key]) {
                if (i == keyCode)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// When an axis sits on several game axes, the search order AimX, AimY, Zoom, Move picks
        /// the owner; returns null when the axis is unbound.
        /// </summary>
        public GameInputAxis? GetGameAxis(InputAxis axis) {
            if (IsAxisBound(GameInputAxis.AimX, axis)) {
                return GameInputAxis.AimX;
            } else if (IsAxisBound(GameInputAxis.AimY, axis)) {
                return GameInputAxis.AimY;
            } else if (IsAxisBound(GameInputAxis.Zoom, axis)) {
                return GameInputAxis.Zoom;
            } else if (IsAxisBound(GameInputAxis.Move, axis)) {
                return GameInputAxis.Move;
            }
            return null;
        }

        /// <summary>
        /// Returns the first action, in the order Back, Accept, Shoot, Zoom, LifeDetection, Pause,
        /// ItemCrystal, ItemGrenade, ItemRecharger, whose array contains the key, or null when none
        /// does.
        /// </summary>
        public GameInputKey? GetGameKey(KeyCode key) {

            if (IsKeyBound(GameInputKey.Back, key)) {
                return GameInputKey.Back;
            }

            if (IsKeyBound(GameInputKey.Accept, key)) {
                return GameInputKey.Accept;
            }

            if (IsKeyBound(GameInputKey.Shoot, key)) {
                return GameInputKey.Shoot;
            }

            if (IsKeyBound(GameInputKey.Zoom, key)) {
                return GameInputKey.Zoom;
            }

            if (IsKeyBound(GameInputKey.LifeDetection, key)) {
                return GameInputKey.LifeDetection;
            }

            if (IsKeyBound(GameInputKey.Pause, key)) {
                return GameInputKey.Pause;
            }

            if (IsKeyBound(GameInputKey.ItemCrystal, key)) {
                return GameInputKey.ItemCrystal;
            }

            if (IsKeyBound(GameInputKey.ItemGrenade, key)) {
                return GameInputKey.ItemGrenade;
            }

            if (IsKeyBound(GameInputKey.ItemRecharger, key)) {
                return GameInputKey.ItemRecharger;
            }

            return null;
        }

        /// <summary>
        /// The slot swapped in both arrays is chosen by where key1 sits in its own action: slot 0
        /// if it is there, otherwise slot 1. Nothing changes when either key is unbound.
        /// </summary>
        public void SwapKeys(KeyCode key1, KeyCode key2) {

            GameInputKey? gameKey1 = GetGameKey(key1);
            GameInputKey? gameKey2 = GetGameKey(key2);

            if (gameKey1 == null || gameKey2 == null) {
                return;
            }

            bool firstIndex = this[(GameInputKey)gameKey1][0] == key1;

            if (firstIndex) {
                this[(GameInputKey) gameKey1][0] = key2;
                this[(GameInputKey) gameKey2][0] = key1;
            } else {
                this[(GameInputKey) gameKey1][1] = key2;
                this[(GameInputKey) gameKey2][1] = key1;
            }
        }

        /// <summary>
        /// gameAxis1 receives axis2 and gameAxis2 receives axis1; a null axis2 or an unbound axis
        /// leaves the configuration unchanged.
        /// </summary>
        public void SwapAxises(InputAxis axis1, InputAxis? axis2) {

            if (axis2 == null) {
                return;
            }

            GameInputAxis? gameAxis1 = GetGameAxis(axis1);
            GameInputAxis? gameAxis2 = GetGameAxis(axis2.Value);

            if (gameAxis1 == null || gameAxis2 == null) {
                return;
            }

            configuration.SetInputAxis((GameInputAxis) gameAxis1, (InputAxis) axis2);
            configuration.SetInputAxis((GameInputAxis) gameAxis2, axis1);
        }

        public void Reset() {
        }

        /// <summary>
        /// The JSON produced here is what Save stores and what FromString reads back into an
        /// InputConfiguration.
        /// </summary>
        public string GetSaveString() {
            string saveString = JsonMapper.ToJson(configuration);
            return saveString;
        }

        public static InputConfiguration FromString(string saveString) {
            return JsonMapper.ToObject<InputConfiguration>(saveString);
        }


        /// <summary>
        /// Builds one line per GameInputKey value with its keys, followed by the aim X and aim Y
        /// axes.
        /// </summary>
        public string GetDebugString() {

            string debugString = string.Empty;

            // keys

            foreach (GameInputKey gameInputKey in Enum.GetValues(typeof(GameInputKey))) {
                debugString += gameInputKey + " - " + this[gameInputKey].ToPrintableString() + " \n";
            }

            // axis

            debugString += configuration.gunAimXAxis + "\n";
            debugString += configuration.gunAimYAxis + "\n";

            return debugString;
        }
    }
}
