/*
 * Holds an Animation component and a clip name, with no behaviour.
 */
using UnityEngine;

public class PlayDebug : MonoBehaviour
{
    public Animation anim;
    public string animName;
}
