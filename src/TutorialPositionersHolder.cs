/*
 * Maps names to positioner objects in a serialized dictionary and serves their transforms through
 * a static instance that Init sets.
 */
using UnityEngine;

public class TutorialPositionersHolder : MonoBehaviour
{
    [SerializeField]
    public DictionaryStringTutorialPositioner tutorialPositions = new DictionaryStringTutorialPositioner();
    public static TutorialPositionersHolder instance;
    public void Init()
    {
        instance = this;
    }

    void Destroy()
    {
        instance = null;
    }

    /// <summary>
    /// Returns null when Init has not run or the name is absent, so callers must handle null.
    /// </summary>
    public static Transform GetPositionerTr(string name)
    {
        if (instance == null)
            return null;
        if (instance.tutorialPositions.TryGetValue(name, out var position))
        {
            return position.transform;
        }

        return null;
    }
}
