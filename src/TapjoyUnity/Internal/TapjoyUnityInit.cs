/*
 * Calls ApiBindingAndroid.Install once, when the component awakes.
 */
using UnityEngine;

namespace TapjoyUnity.Internal
{
	public sealed class TapjoyUnityInit : MonoBehaviour
	{
		void Awake ()
		{
			ApiBindingAndroid.Install ();
		}
	}
}
