// Stand-in for UnityEngine.AudioListener (Unity engine): holds the master volume that the game sets. No sound
// is made.
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
