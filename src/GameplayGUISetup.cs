/*
 * Switches the gameplay HUD between layout presets in settingsGUI, all chosen by the shared index
 * no. Load moves each gameGUI element to its saved world position, sets the static inverted flag
 * and re-adjusts vertical placement. SaveCurrent captures the current element positions back into
 * a preset. LoadNext advances the index and can then call a named method on this component, such
 * as the two that change the reload button collider, and Rebind copies the presets into backup.
 */
using UnityEngine;

public class GameplayGUISetup : MonoBehaviour
{
    public GameGUISettings[] guiSettings;

    public GameGUI gameGUI;

    public int no;

    public Transform infraBar;

    public UIVerticalLimiter uiVertical;

    public static bool inverted;

    public GUISettings[] settingsGUI;
    public GameGUIButton reloadButton;

    /// <summary>
    /// Run from the component's inspector context menu. It copies only debugInverted and the
    /// guiElements array reference, so backup entries share element arrays with settingsGUI, and no
    /// and methodToRun are not copied.
    /// </summary>
    [ContextMenu("REBIND")]
    public void Rebind()
    {
        backup = new GUISettings[settingsGUI.Length];

        for (int i = 0; i < settingsGUI.Length; i++)
        {
            backup[i] = new GUISettings();

            backup[i].debugInverted = settingsGUI[i].debugInverted;
            backup[i].guiElements = settingsGUI[i].guiElements;
        }
    }

    /// <summary>
    /// Puts the reload button on layer 5 (Unity's UI layer) with a wider collider, while
    /// ShowBulletAmount switches it to layer 12 with a smaller box. Both are reached by name
    /// through methodToRun in LoadNext.
    /// </summary>
    void HideBulletAmount()
    {
        reloadButton.gameObject.layer = 5;
        col2d.offset = new Vector2(-0.5f, 0);
        col2d.size = new Vector3(2.05f, 4);
    }

    void ShowBulletAmount()
    {
        reloadButton.gameObject.layer = 12;
        col2d.offset = new Vector2(-0.1f, 0);
        col2d.size = new Vector3(1.2f, 1.8f);
    }

    [System.Serializable]
    public class GUISettings
    {
        public int no;

        /// <summary>
        /// Names a method on this component that LoadNext calls through Invoke after loading, and
        /// an empty value means none.
        /// </summary>
        public string methodToRun;

        public bool debugInverted;
        public GUIElementSettings[] guiElements;
    }

    public GUISettings[] backup;

    public int GetGUINo()
    {
        return settingsGUI[no].no;
    }

    public BoxCollider2D col2d;

    public float barLeft = -0.33f;
    public float barRight = 0.371f;

    /// <summary>
    /// Wraps with modulo, so with three presets no goes 0, 1, 2, 0. An empty settingsGUI throws
    /// DivideByZeroException.
    /// </summary>
    public void LoadNext()
    {
        no = (no + 1) % settingsGUI.Length;

        Load();

        // The named method runs later through Unity's Invoke, not inside this call.
        if (!string.IsNullOrEmpty(settingsGUI[no].methodToRun))
            Invoke(settingsGUI[no].methodToRun, 0f);
    }

    public void SaveCurrent()
    {
        SaveCurrent(no);
    }

    /// <summary>
    /// Records only world positions, leaving inverted and methodToRun in the target preset
    /// untouched. If settingNo is not below settingsGUI.Length, the captured positions are dropped.
    /// </summary>
    public void SaveCurrent(int settingNo)
    {
        GUISettings set = new GUISettings();

        set.guiElements = new GUIElementSettings[gameGUI.elements.Length];

        for (int i = 0; i < set.guiElements.Length; i++)
        {
            set.guiElements[i] = new GUIElementSettings();
            set.guiElements[i].worldPos = gameGUI.elements[i].transform.position;
        }

        if (settingsGUI.Length > settingNo)
        {
            settingsGUI[settingNo].guiElements = set.guiElements;
        }
    }

    public void Load()
    {
        Load(no);
    }

    /// <summary>
    /// If gameGUI.elements has fewer entries than the preset, indexing throws.
    /// </summary>
    public void Load(int settingNo)
    {
        GUISettings set = settingsGUI[settingNo];

        for (int i = 0; i < set.guiElements.Length; i++)
        {
            gameGUI.elements[i].transform.position = set.guiElements[i].worldPos;
        }

        // Static, so every GameplayGUISetup shares the flag from the last preset loaded.
        inverted = set.debugInverted;

        uiVertical.AdjustYPosition();
    }
}
