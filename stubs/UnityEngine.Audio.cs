// Stand-in for the Unity engine's audio (UnityEngine): clips holding their samples, and sources that play them.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        private float[] data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            System.Array.Copy(data, 0, this.data, offsetSamples * channels, System.Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1.0f;
        public float minDistance = 1.0f;
        public float maxDistance = 500.0f;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play here only sets a flag, true when a clip is set; Unity plays the clip, and isPlaying
        /// turns false once it ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;

        public void Stop() => isPlaying = false;

        public void Pause() => isPlaying = false;
    }
}
