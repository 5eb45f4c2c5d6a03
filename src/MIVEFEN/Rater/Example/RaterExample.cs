/*
 * Stores itself in a static field for StandardRater to reach, then creates and initializes the
 * StandardRater singleton on Start.
 */
using UnityEngine;
using MIVEFEN.Rater.Controller;

namespace MIVEFEN.Rater.Example
{
	public class RaterExample : MonoBehaviour 
	{
		public static RaterExample instance;
		public GameObject raterWindow;
		string[] triggers = new string[] { "show_apprater_1", "show_apprater_2" };

		void Start()
		{
			instance = this;
			  
			Standard.StandardRaterBase<StandardRater>.Instance.Init();
		}
	}
}
