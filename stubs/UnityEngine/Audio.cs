// Stand-in for the Unity engine's AudioSource, AudioClip and AudioListener (UnityEngine); nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float pitch = 1f;
		public float volume = 1f;
		bool playing;

		// Playing from Play until Stop (no sound is mixed, so no clip ends by itself).
		public bool isPlaying { get { return playing && enabled && gameObject.activeInHierarchy; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		// A one-shot is not tracked by isPlaying, as in the engine.
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
		public static bool pause;
	}
}
