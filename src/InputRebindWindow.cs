/*
 * Runs a settings popup that rebinds game actions to joystick buttons or keyboard keys, and game
 * axes to controller axes. Show saves the menu's back action and the active popup, and Close
 * restores them. Each rebind opens a five-second detection window through StartKeyDetect or
 * StartAxisDetect, and Update polls it every frame until a valid input arrives, the current
 * binding is pressed again, or time runs out. Finishing writes the binding through Options,
 * refreshes the labels and saves; cancelling only clears the detection state. The static flags and
 * FlowManager.SuppressedByRebind let other code see that a detection is in progress.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class InputRebindWindow : MonoBehaviour {

	public	StringLabel		connectedController;
	public	StringLabel		shootJoy;
	public	StringLabel		zoomJoy;
	public	StringLabel		reloadJoy;
	public	StringLabel		infravisionJoy;
	public	StringLabel		pauseJoy;
	public	StringLabel		crystalJoy;
	public	StringLabel		grenadeJoy;
	public	StringLabel		rechargerJoy;
	public	StringLabel		acceptJoy;
	public	StringLabel		cancelJoy;
	public	StringLabel		aimAxisX;
	public	StringLabel		aimAxisY;
	public	StringLabel		strafe;
	public	StringLabel		zoom;
	const	float			detectDelay = 5f;
	/// <summary>
	/// Static so code outside this window can check whether the popup is open; set in OnEnable and
	/// cleared in OnDisable.
	/// </summary>
	public	static	bool	isEnabled = false;
	/// <summary>
	/// Static so other code can tell that a rebind is waiting for input; each is cleared by its
	/// matching Finish or Cancel method.
	/// </summary>
	public	static	bool	isDetectingKey;
	public	static	bool	isDetectingAxis;

	/// <summary>
	/// Time.time after which Update cancels the current detection; set to the current time plus
	/// detectDelay whenever a detection starts.
	/// </summary>
	float	TimeDelay;
	/// <summary>
	/// True during the first phase of axis detection, before resting axis values have been
	/// captured.
	/// </summary>
	bool	waitForAnyKey;

	/// <summary>
	/// Resting reading of one controller axis, used as the baseline for detecting movement.
	/// </summary>
	struct AxisData {
		public InputAxis axis;
		public float defaultValue;
	}

	/// <summary>
	/// Filled by GetAxisData with one entry per InputAxis value; GetAxisMove needs every axis
	/// present because it looks them up with First.
	/// </summary>
	List<AxisData> inputAxesData = new List<AxisData>();

	/// <summary>
	/// Back action, popup and animation helper that were active before Show, restored by Close.
	/// </summary>
	System.Action	tempBackAction;
	GameObject		popupTemp;
	AnimationHelper	animHelperTemp;

	public GameObject	pressingKeyOverlay;
	public TextMesh		infoText;

	Action<KeyCode>		onCurrentKeyChange;

	/// <summary>
	/// The action being rebound by the current axis or key detection.
	/// </summary>
	GameInputAxis		waitingForGameAxis;
	GameInputKey		waitingForGameKey;

	/// <summary>
	/// Set by StartKeyDetect; KeyValid uses it to decide which KeyCode names are accepted, and
	/// SetCurrentKey uses it to pick which binding is written.
	/// </summary>
	bool				waitingForKeyboard;

	/// <summary>
	/// Optional indicator shown for one second when an unacceptable key is pressed; it may be left
	/// null.
	/// </summary>
	public GameObject	invalidButton;

	void OnEnable () {
		Refresh ();
		isEnabled = true;
	}

	void OnDisable () {
		isEnabled = false;
	}

	public void ResetToDefault () {
		MultiPadController.ResetToDefault();
		Refresh();
	}

	public void DetectDevices () {
		MultiPadController.DetectDevices();
		Refresh();
	}

	/// <summary>
	/// Replaces the back action with Close and detaches the active popup and its animation helper
	/// while this window is open. Close restores the values saved here, so Show must run before
	/// Close.
	/// </summary>
	public void Show () {
		tempBackAction									= MainMenuController.instance.backButtonAction;
		MainMenuController.instance.backButtonAction	= null;
		MainMenuController.instance.backButtonAction	+= Close;
		animHelperTemp									= PersistentSingleton<PopupHelper>.Instance.activeAnimationHelper;
		PersistentSingleton<PopupHelper>.Instance.activeAnimationHelper		= null;
		popupTemp										= PersistentSingleton<PopupHelper>.Instance.activePopup;
		PersistentSingleton<PopupHelper>.Instance.activePopup				= null;
		gameObject.SetActive( true );

		Refresh();
	}

	/// <summary>
	/// Cancels a pending axis detection, then restores the back action and popup state that Show
	/// saved.
	/// </summary>
	void Close () {
		if (isDetectingAxis) {
			CancelAxisDetect();
		}
		MainMenuController.instance.backButtonAction				= null;
		MainMenuController.instance.backButtonAction				+= tempBackAction;
		gameObject.SetActive( false );
		PersistentSingleton<PopupHelper>.Instance.activePopup		= popupTemp;
		PersistentSingleton<PopupHelper>.Instance.activeAnimationHelper		= animHelperTemp;
	}

	/// <summary>
	/// Rewrites the joystick button labels and axis labels from the current Options; runs on enable
	/// and after every successful rebind, reset or device detection.
	/// </summary>
	void Refresh () {

		shootJoy.UpdateText( GetJoyKeyName( Options.GetKeyJoystick( GameInputKey.Shoot ) ) );
		zoomJoy.UpdateText( GetJoyKeyName( Options.GetKeyJoystick( GameInputKey.Zoom ) ) );
		infravisionJoy.UpdateText( GetJoyKeyName( Options.GetKeyJoystick( GameInputKey.LifeDetection ) ) );
		pauseJoy.UpdateText( GetJoyKeyName( Options.GetKeyJoystick( GameInputKey.Pause ) ) );
		crystalJoy.UpdateText( GetJoyKeyName( Options.GetKeyJoystick( GameInputKey.ItemCrystal ) ) );
		grenadeJoy.UpdateText( GetJoyKeyName( Options.GetKeyJoystick( GameInputKey.ItemGrenade ) ) );
		rechargerJoy.UpdateText( GetJoyKeyName( Options.GetKeyJoystick( GameInputKey.ItemRecharger ) ) );
		acceptJoy.UpdateText( GetJoyKeyName( Options.GetKeyJoystick( GameInputKey.Accept ) ) );
		cancelJoy.UpdateText( GetJoyKeyName( Options.GetKeyJoystick( GameInputKey.Back ) ) );

		zoom.UpdateText( GetAxisName(Options.GetConfiguration().GetInputAxis(GameInputAxis.Zoom)) );
		aimAxisX.UpdateText( GetAxisName(Options.GetConfiguration().GetInputAxis(GameInputAxis.AimX)) );
		aimAxisY.UpdateText( GetAxisName(Options.GetConfiguration().GetInputAxis(GameInputAxis.AimY)) );
		strafe.UpdateText( GetAxisName(Options.GetConfiguration().GetInputAxis(GameInputAxis.Move)) );
	}

	/// <summary>
	/// Maps an axis to a display label, for example Axis3 to "3rd axis"; any value outside Axis1 to
	/// Axis15 gives an empty string.
	/// </summary>
	string GetAxisName (InputAxis axis) {

		switch (axis) {
		case InputAxis.Axis1:
			return "1st axis";
		case InputAxis.Axis2:
			return "2nd axis";
		case InputAxis.Axis3:
			return "3rd axis";
		case InputAxis.Axis4:
			return "4th axis";
		case InputAxis.Axis5:
			return "5th axis";
		case InputAxis.Axis6:
			return "6th axis";
		case InputAxis.Axis7:
			return "7th axis";
		case InputAxis.Axis8:
			return "8th axis";
		case InputAxis.Axis9:
			return "9th axis";
		case InputAxis.Axis10:
			return "10th axis";
		case InputAxis.Axis11:
			return "11th axis";
		case InputAxis.Axis12:
			return "12th axis";
		case InputAxis.Axis13:
			return "13th axis";
		case InputAxis.Axis14:
			return "14th axis";
		case InputAxis.Axis15:
			return "15th axis";
		}

		return string.Empty;
	}

	/// <summary>
	/// Records the current raw value of each axis as its resting value. One struct variable is
	/// reused, but each Add stores a separate copy because AxisData is a struct.
	/// </summary>
	void GetAxisData () {
		
		inputAxesData.Clear();
		var axisData = new AxisData();

		foreach (var axis in Enum.GetValues(typeof(InputAxis))) {
			axisData.axis = (InputAxis)axis;
			axisData.defaultValue = Moga_Input.GetAxisRaw(axis.ToString());
			inputAxesData.Add(axisData);
		}

	}

	/// <summary>
	/// Per-frame driver for both detections: the timeout is checked first, then the input.
	/// </summary>
	void Update () {

		if (Time.time > TimeDelay && isDetectingKey) {
			CancelDetect();
		}
		else if (Time.time > TimeDelay && isDetectingAxis) {
			CancelAxisDetect();
		}

		// The first pressed KeyCode in enum order decides the outcome and the loop stops. An
		// invalid key leaves detection running, so the user can try again until the timeout.
		if (isDetectingKey && Moga_Input.anyKeyDown) {
			foreach (KeyCode key in Enum.GetValues(typeof(KeyCode))) {
				if (Moga_Input.GetKeyDown(key)) {
					// Pressing the key already bound to this action, on either keyboard or
					// joystick, cancels without changing anything.
					if (IsSameKey(key)) {
						CancelDetect();
					}
					else if (!KeyValid(key)) {
						ShowInvalidButton();
					}
					else {
						SetCurrentKey(key);
					}
					break;
				}
					
			}
		}
		else if (isDetectingAxis) {

			if (waitForAnyKey) {
				// Resting values are captured once the user has released everything and pressed a key.
				if (Moga_Input.anyKeyDown) {
					GetAxisData();
					waitForAnyKey = false;
				}
			}
			else {
				foreach (InputAxis key in GetAxisMove()) {
					// Only an axis moved well away from its resting value counts, so slight stick
					// drift or a trigger resting at -1 does not bind.
					if (IsSameAxis(key)) {
						CancelAxisDetect();
					}
					else {
						SetCurrentAxis(key);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Accepts a key only if its KeyCode name fits the binding kind: names containing "Mouse" are
	/// always rejected, keyboard mode rejects names containing "Joystick", and joystick mode
	/// requires that word. For example, Joystick1Button0 passes only in joystick mode and Space
	/// passes only in keyboard mode.
	/// </summary>
	bool KeyValid (KeyCode keycode) {

		var key = keycode.ToString();

		if (key.Contains("Mouse")) {
			return false;
		}
		if (waitingForKeyboard && key.Contains("Joystick")) {
			return false;
		}
		if (!waitingForKeyboard && !key.Contains("Joystick")) {
			return false;
		}
		return true;
	}

	bool IsSameKey (KeyCode keycode) {
		return Options.GetKeyKeyboard(waitingForGameKey) == keycode || Options.GetKeyJoystick(waitingForGameKey) == keycode;
	}

	bool IsSameAxis (InputAxis axis) {
		return Options.GetConfiguration().GetInputAxis(waitingForGameAxis) == axis || Options.GetConfiguration().GetInputAxis(waitingForGameAxis) == axis;
	}

	//Shoot
	void RebindShootJoyKey () {
		// Each joystick rebind passes false, so the joystick binding of its action is the one
		// changed.
		StartKeyDetect( false, GameInputKey.Shoot );		
	}
	//Zoom
	void RebindZoomJoyKey () {
		StartKeyDetect( false, GameInputKey.Zoom );
	}
	//Pause
	void RebindPauseJoyKey () {
		StartKeyDetect( false, GameInputKey.Pause );
	}
	//Infravision
	void RebindInfravisionJoyKey () {
		StartKeyDetect( false, GameInputKey.LifeDetection );
	}
	//Accept
	void RebindAcceptJoyKey () {
		StartKeyDetect( false, GameInputKey.Accept );
	}
	//Cancel
	void RebindCancelJoyKey () {
		StartKeyDetect( false, GameInputKey.Back );
	}
	//Crystal
	void RebindCrystalJoyKey () {
		StartKeyDetect( false, GameInputKey.ItemCrystal );
	}
	//Grenade
	void RebindGrenadeJoyKey () {
		StartKeyDetect( false, GameInputKey.ItemGrenade );
	}
	//Recharger
	void RebindRechargerJoyKey () {
		StartKeyDetect( false, GameInputKey.ItemRecharger );
	}
	//Axis
	void RebindAimAxisX () {
		StartAxisDetect( GameInputAxis.AimX );
	}

	void RebindAimAxisY () {
		StartAxisDetect( GameInputAxis.AimY );
	}

	void RebindZoom () {
		StartAxisDetect( GameInputAxis.Zoom );
	}

	void RebindStrafe () {
		StartAxisDetect( GameInputAxis.Move );
	}

	float	detectDelaySeconds	= detectDelay;
	/// <summary>
	/// Starts two-phase axis detection: first wait for a key press with the sticks released, then
	/// watch for movement. The five-second timeout covers both phases together, because TimeDelay
	/// is not reset when the resting values are captured.
	/// </summary>
	public void StartAxisDetect ( GameInputAxis gameAxis ) {
		Moga_Input.ResetInputAxes();
		detectDelaySeconds = detectDelay;
		TimeDelay = Time.time + detectDelay;
		waitForAnyKey = true;
		isDetectingAxis = true;

		infoText.text = "Release all joysticks and triggers\nand press any key....";

		pressingKeyOverlay.SetActive( true );
		waitingForGameAxis = gameAxis;

		// Set by both Start methods and cleared by every Finish and Cancel method.
		FlowManager.SuppressedByRebind = true;
	}

	List<KeyCode> GetPressedKeys () {
		var pressedKeys = new List<KeyCode>();

		foreach (KeyCode key in Enum.GetValues(typeof(KeyCode))) {
			if (Moga_Input.GetKey(key) && !pressedKeys.Contains(key) && key.ToString().Contains("Joystick")) {
				pressedKeys.Add(key);
			}
		}

		return pressedKeys;
	}

	/// <summary>
	/// Lists axes whose raw value differs from its captured resting value by more than 0.5. For
	/// example, with a resting value of 0.1, a reading of 0.4 is ignored (difference 0.3) while 0.9
	/// counts (difference 0.8). GetAxisData must have run first, or First throws.
	/// </summary>
	List<InputAxis> GetAxisMove () {
		var axisMove = new List<InputAxis>();

		foreach (var axis in Enum.GetValues(typeof(InputAxis))) {
			var curAxis = (InputAxis)axis;
			var curValue = Moga_Input.GetAxisRaw(curAxis.ToString());
			var inputAxis = inputAxesData.First(a => a.axis == curAxis);
			if (Mathf.Abs(curValue - inputAxis.defaultValue) > 0.5f && !axisMove.Contains(curAxis)) {
				axisMove.Add(curAxis);
			}
		}

		return axisMove;
	}

	/// <summary>
	/// Writes the keyboard or joystick binding, depending on the mode chosen in StartKeyDetect,
	/// then ends detection and saves.
	/// </summary>
	void SetCurrentKey ( KeyCode key ) {
		if (waitingForKeyboard) {
			Options.SetKeyKeyboard( waitingForGameKey, key );
		}
		else {
			Options.SetKeyJoystick( waitingForGameKey, key );
		}
		FinishDetect();
	}

	void SetCurrentAxis ( InputAxis axis ) {
		Options.SetAxis( waitingForGameAxis, axis );
		FinishAxisDetect();
	}

	public void StartKeyDetect ( bool keyboard, GameInputKey gameKey ) {
		detectDelaySeconds = detectDelay;
		TimeDelay = Time.time + detectDelay;
		isDetectingKey = true;
		// Back is disabled while waiting so pressing a back button can be bound instead of closing
		// the screen. In the menu, where no mission has made a GameController, FlowManager.GetKeyDown
		// already holds back every key while isDetectingKey is set.
		GameController.instance?.backActionEnabled = false;
		pressingKeyOverlay.SetActive(true);
		waitingForGameKey = gameKey;
		waitingForKeyboard = keyboard;

		infoText.text = "Press any key...";

		FlowManager.SuppressedByRebind = true;
	}

	/// <summary>
	/// Ends key detection after a binding change: it restores back handling, hides the overlay,
	/// refreshes the labels and saves Options.
	/// </summary>
	public void FinishDetect () {
		isDetectingKey = false;
		GameController.instance?.backActionEnabled = true;
		pressingKeyOverlay.SetActive(false);
		FlowManager.SuppressedByRebind = false;

		Refresh();

		Options.Save();
	}

	public void FinishAxisDetect () {
		isDetectingAxis = false;
		pressingKeyOverlay.SetActive( false );
		FlowManager.SuppressedByRebind = false;

		Refresh();

		Options.Save();
	}

	/// <summary>
	/// Ends key detection without saving or refreshing, since no binding changed.
	/// </summary>
	public void CancelDetect () {
		GameController.instance?.backActionEnabled = true;
		isDetectingKey = false;
		pressingKeyOverlay.SetActive(false);
		FlowManager.SuppressedByRebind = false;
	}

	/// <summary>
	/// Unlike CancelDetect, it leaves backActionEnabled alone, because StartAxisDetect never
	/// disables it.
	/// </summary>
	public void CancelAxisDetect () {
		isDetectingAxis = false;
		pressingKeyOverlay.SetActive(false);
		FlowManager.SuppressedByRebind = false;
	}

	/// <summary>
	/// Shortens a KeyCode name for a label; for example, Joystick1Button0 becomes Joy1B0.
	/// </summary>
	string GetJoyKeyName ( KeyCode key ) {
		return key.ToString().Replace("Joystick", "Joy").Replace("Button", "B");
	}

	void ShowInvalidButton () {
		if (invalidButton != null) {
			invalidButton.SetActive(true);
		}
		// Hides the indicator again one second later through Unity's Invoke.
		Invoke("HideInvalidButton", 1f);
	}

	void HideInvalidButton () {
		if (invalidButton != null) {
			invalidButton.SetActive(false);
		}
	}

	void CancelInputAction () {
		CancelDetect();
	}

}
