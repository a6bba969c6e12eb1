// Stand-in for Unity's audio: clips with a length and sources that play for it; state only, no sound.
using System.Linq;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = lengthSamples / (float)frequency };
	}

	/// <summary>
	/// Plays for its clip's length: each frame its time moves by the frame's real time times pitch (Unity's audio
	/// ignores timeScale); at the end it stops, or starts over when it loops. Pause keeps the time and Play then
	/// resumes; Stop rewinds. Only enabled sources on active objects advance.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, spatialBlend, minDistance = 1f, maxDistance = 500f, time;
		public bool loop;
		public AudioRolloffMode rolloffMode;
		bool playing, paused;

		static AudioSource() { World.EngineUpdate += Tick; }

		public bool isPlaying => playing;
		public void Play() { if (!paused) time = 0; paused = false; playing = clip; }
		public void Pause() { if (playing) { playing = false; paused = true; } }
		public void Stop() { playing = paused = false; time = 0; }

		static void Tick()
		{
			foreach (AudioSource s in World.Active<AudioSource>().Where(s => s.playing && s.enabled).ToArray())
			{
				float length = s.clip ? s.clip.length : 0f;
				s.time += Time.unscaledDeltaTime * s.pitch;
				if (s.time < length) continue;
				if (s.loop && length > 0) s.time %= length; else s.Stop();
			}
		}
	}
}
