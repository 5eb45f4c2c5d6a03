/*
 * Data holder that the special-offer snapshot reads for a button's sign: its text, background
 * sprite and enabled flag.
 */
using UnityEngine;

public class SignController : MonoBehaviour {

	 public bool isEnabled;
     public StringIconLabel text;
     public SpriteRenderer BG;
}
