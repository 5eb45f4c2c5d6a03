/*
 * Holds a fixed array of tutorial elements and a table of preset positions, and serves them
 * through a singleton. Instance spawns the prefab from Resources when none exists, InitMenu makes
 * a scene object the instance, and OnDestroy clears it. SetElement and SetElementIngame set up one
 * element by index and make it the current one, which the CurrentElement methods then use. The
 * other methods show, hide or re-parent elements by index, and the blend methods toggle a
 * see-through overlay.
 */
using UI;
using UnityEngine;


public class TutorialElementsHolder : MonoBehaviour
{
    public Renderer blend;
    public Shader blendShader;
    public Transform blendHolder;
    static TutorialElementsHolder instance;
    public TutorialElement[] element;
    public Vector3[] tutorialElementPositions;
    /// <summary>
    /// -1 means no element has been set yet. GetCurrentElement and HideCurrentElement check for it;
    /// TryShowCurrentElement and ShowCurrentElement need an earlier SetElement or SetElementIngame
    /// call.
    /// </summary>
    int currentElementID = -1;
    
    /// <summary>
    /// Reads the field, not Instance, so asking never spawns the prefab.
    /// </summary>
    public static bool isUsed()
    {
        return instance != null;
    }

    
    public static TutorialElementsHolder Instance
    {
        get
        {
            if (instance == null)
            {
                // Whenever instance is null, including after the holder was destroyed, the next
                // access spawns a new copy of the prefab.
                Create();
            }

            return instance;
        }
    }

    static void Create()
    {
        GameObject go = Instantiate(Resources.Load("Tutorial/TutorialElementsInGame")) as GameObject;
        if (go != null)
        {
            instance = go.GetComponent<TutorialElementsHolder>();
            go.transform.position = new Vector3(0, 0, 12);
        }
    }

    void OnDestroy()
    {
        // Clearing here makes the next Instance access spawn a fresh holder instead of returning a
        // destroyed one.
        instance = null;
    }


    public TutorialElement GetCurrentElement()
    {
        if (currentElementID == -1)
        {
            return null;
        }
        return element[currentElementID];
    }
    public TutorialElement GetElement(int elementID)
    {
        return element[elementID];
    }

    public void HideCurrentElement()
    {
        if (currentElementID == -1 || element[currentElementID] == null)
        {
            return;
        }
        TutorialElement el = element[currentElementID];
        // The coroutine runs on the element itself, so StopAllCoroutines in its SetupElement or
        // MenuPageChanged can cancel it.
        if (el.holder.activeInHierarchy)
            el.StartCoroutine(el.Hide());
    }
    public void TryShowCurrentElement()
    {
        // Skips Show when the holder is already visible, so a shown element does not replay its in
        // clip.
        if (!element[currentElementID].holder.activeInHierarchy)
            element[currentElementID].StartCoroutine(element[currentElementID].Show());
    }
    public void ShowElement(int elementID)
    {
        element[elementID].StartCoroutine(element[elementID].Show());
    }
    public void ShowCurrentElement()
    {
        element[currentElementID].StartCoroutine(element[currentElementID].Show());
    }
    public void ResetElementTransform(int elementID)
    {
        element[elementID].transform.parent = transform;
    }
    public void SetElementParent(int elementID, Transform parent)
    {
        element[elementID].transform.parent = parent;
    }
    /// <summary>
    /// Order matters: the element is activated and its arrow reset before SetupElement, so Show can
    /// run as a coroutine. The floating element is then zeroed and, if adjustPosition, shifted with
    /// the element's camera, and last the text is set and the element made current. elementID and
    /// positionID must be valid indexes into element and tutorialElementPositions.
    /// </summary>
    public void SetElement(int positionID, string tutorialTextId, bool adjustPosition, UIFloatingElement.UIFloatSide side, 
        UIFloatingElement.UIFloatType type, int elementID, Global.MenuPages page, string clipnameIn = null, string clipNameOut = null,
        ArrowAnimator.ArrowSetup arrowSetup = default(ArrowAnimator.ArrowSetup), float _animInDelay = 0, float _animOutDelay = 0)
    {
        
        TutorialElement el = element[elementID];
        el.gameObject.SetActive(true);
        el.ResetPosition();
        el.SetupElement(tutorialElementPositions[positionID], page, arrowSetup, clipnameIn, clipNameOut, _animInDelay, _animOutDelay);
        UIFloatingElement floatingElement = el.floatingElement;
        // AdjustPosition adds to the current local x, so zeroing first keeps an earlier shift from
        // stacking.
        floatingElement.transform.ResetLocalPosition(true, true, true);

        if (adjustPosition)
        {
            floatingElement.cam = el.elementCam;
            floatingElement.side = side;
            floatingElement.type = type;
            floatingElement.AdjustPosition();
        }
        

        el.UpdateText(tutorialTextId);
        currentElementID = elementID;
    }

    /// <summary>
    /// Like SetElement but with no clips or delays, so SetupElement clears them and Show only
    /// toggles holder. A null parent puts the element back under this holder, and an empty text id
    /// keeps the label's current text.
    /// </summary>
    public void SetElementIngame(int positionID, string tutorialTextId, bool adjustPosition, Transform parent, UIFloatingElement.UIFloatSide side, UIFloatingElement.UIFloatType type, int elementID, Global.MenuPages assignedPage, ArrowAnimator.ArrowSetup arrowSetup = default(ArrowAnimator.ArrowSetup))
    {

        TutorialElement el = element[elementID];
        el.gameObject.SetActive(true);
        el.ResetPosition();
        if (parent == null)
            ResetElementTransform(elementID);
        else
            SetElementParent(elementID, parent);
        el.SetupElement(tutorialElementPositions[positionID], assignedPage, arrowSetup);
        UIFloatingElement floatingElement = el.floatingElement;
        floatingElement.transform.ResetLocalPosition(true, true, true);

        if (adjustPosition)
        {
            floatingElement.cam = el.elementCam;
            floatingElement.side = side;
            floatingElement.type = type;
            floatingElement.AdjustPosition();
        }

        if(!string.IsNullOrEmpty(tutorialTextId))
            el.UpdateText(tutorialTextId);
        
        currentElementID = elementID;
    }

    internal void UpdateText(int elementID, string tutorialTextId)
    {
        TutorialElement el = element[elementID];
        el.UpdateText(tutorialTextId);
    }
    internal void SetText(int elementID, StringData message)
    {
        TutorialElement el = element[elementID];
        el.UpdateLabelText(message);
    }
    public void HideElement(int elementID)
    {
        TutorialElement el = element[elementID];
        if (el.holder.activeInHierarchy)
            el.StartCoroutine(el.Hide());
    }
    /// <summary>
    /// Toggles holder directly, skipping the clips, the arrow and the animation counter that Show
    /// and Hide use.
    /// </summary>
    public void HideElementBody(int elementID)
    {
        TutorialElement el = element[elementID];
        if (el.holder.activeInHierarchy)
            el.holder.SetActive(false);
    }
    public void ShowElementBody(int elementID)
    {
        TutorialElement el = element[elementID];
        if (!el.holder.activeInHierarchy)
            el.holder.SetActive(true);
    }
    public void HideAllElements()
    {
        for (int i = 0; i < element.Length; i++)
        {
            if (element[i].holder.activeInHierarchy)
                element[i].StartCoroutine(element[i].Hide());
        }
    }
    public void Activate()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// SetCam only stores the camera; it is used the next time an element is set with
    /// adjustPosition.
    /// </summary>
    public void InitIngame()
    {
        for (int i = 0; i < element.Length; i++)
        {
            element[i].SetCam(CameraHolder.instance.guiCamera);
        }
    }

    public void InitMenu()
    {
        // Makes this scene object the singleton and replaces any earlier reference without
        // destroying it.
        instance = this;
        for (int i = 0; i < element.Length; i++)
        {
            element[i].SetCam(OrthoCam.cam);
        }
    }

    internal void ShowZoomBlend()
    {
        blendHolder.localScale = new Vector3(1, 1, 1);
        // Each call builds a new material from blendShader in white at 0.3 alpha; DontSave keeps
        // it out of saved scenes.
        Material mat = new Material(blendShader);
        mat.hideFlags = HideFlags.DontSave;
        mat.color = new Color(1, 1, 1, 0.3f);
        blend.enabled = true;
        blend.material = mat;
    }
    internal void ShowAimBlend()
    {
        // Mirrors the overlay horizontally; ShowZoomBlend sets the scale back to unmirrored.
        blendHolder.localScale = new Vector3(-1, 1, 1);
    }
    internal void HideBlend()
    {
        blend.enabled = false;
    }

    internal void DelayedFadeOut(int elementID, float delay)
    {
        TutorialElement el = element[elementID];
        el.DelayedFadeOut(delay);
    }
}
