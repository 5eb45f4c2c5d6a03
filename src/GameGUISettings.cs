/*
 * ScriptableObject asset, created from the ScriptableObject/GameGUISettings menu, that holds a
 * list of GUI element settings and a debug inverted flag.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GameGUISettings", menuName = "ScriptableObject/GameGUISettings", order = 1)]
public class GameGUISettings : ScriptableObject
{
    public bool debugInverted;

    public GUIElementSettings[] guiElements;
}
