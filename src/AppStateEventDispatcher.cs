/*
 * Turns Unity's pause, focus and quit callbacks into static events that any code can subscribe to
 * without a component of its own. Create spawns one instance under the PersistentAnchor object and
 * returns early while that instance exists.
 */
using System;
using UnityEngine;

public class AppStateEventDispatcher : MonoBehaviour {

	private static AppStateEventDispatcher instance;
	public static bool isQuiting;

	public static void Create(){
		if(instance){
			return;
		}

		instance = GlobalHelper.SpawnScriptInstance<AppStateEventDispatcher>( PersistentAnchor.Get() );
	}

	#region Delegates

	public static event Action WillPause;
	public static event Action WillResume;
	public static event Action WillLoseFocus;
	public static event Action WillRegainFocus;
	public static event Action WillLoseFocusLate;
    public static event Action WillQuit;
    public static event Action WillQuitLate;

    #endregion
	
	
	#region Unity Methods

	/// <summary>
	/// A paused value of true raises WillPause and false raises WillResume.
	/// </summary>
	void OnApplicationPause ( bool paused ) {
		if ( paused ) {
			if(WillPause != null){
				WillPause();
			}
		} else {
			if(WillResume != null){
				WillResume();
			}
		}
	}
	
	/// <summary>
	/// On focus loss, WillLoseFocus subscribers run before WillLoseFocusLate subscribers, so work
	/// that must follow the first group goes in the late event.
	/// </summary>
	void OnApplicationFocus (bool regainedFocus) {
		if(regainedFocus){
			if(WillRegainFocus != null){
				WillRegainFocus();
			}
		} else {
			if(WillLoseFocus != null){
				WillLoseFocus();
			}
			if(WillLoseFocusLate != null){
				WillLoseFocusLate();
			}
		}
	}
	
	void OnApplicationQuit(){
        // Set before WillQuit is raised so that handlers already see it, and nothing here resets
        // it.
        isQuiting = true;
		if(WillQuit != null){
			WillQuit();
		}
    }
	
	#endregion
	
	#region Internal
	
	private string GetTag(){
		return "[AppStateDispatcher] ";
	}

	#endregion
}
