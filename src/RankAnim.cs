/*
 * Lets callers on this object trigger the top bar's Swap through a public method.
 */
using UnityEngine;

public class RankAnim : MonoBehaviour {
    public TopBarController topBar;
    public void SwapText()
    {
        topBar.Swap();
    }
}
