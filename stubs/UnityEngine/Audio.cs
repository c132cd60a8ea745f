// Stand-in for the Unity engine (not Unity's code): audio as state and time. A source plays until its
// clip's length has passed (in unscaled time, as sound is not slowed by timeScale), unless it loops.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool playOnAwake = true;
		float startedAt = -1, pausedAt = -1;

		public bool isPlaying =>
			startedAt >= 0 && pausedAt < 0 && clip != null && (loop || Time.unscaledTime - startedAt < clip.length);

		public void Play() { startedAt = Time.unscaledTime; pausedAt = -1; }
		public void Stop() { startedAt = -1; pausedAt = -1; }
		public void Pause() { if (isPlaying) pausedAt = Time.unscaledTime; }
		public void UnPause()
		{
			if (pausedAt < 0) return;
			startedAt += Time.unscaledTime - pausedAt;
			pausedAt = -1;
		}

		/// The last clip played once beside the source's own clip.
		public AudioClip lastOneShot { get; private set; }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) => lastOneShot = clip;
	}
}
