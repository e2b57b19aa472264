// Stand-in for UnityEngine.AudioSource (Unity engine): plays nothing; each play (of a clip, by an active and
// enabled source) logs one line "sound: <clip> (volume 0.50)", with ", loop" added for a looping play.
// It counts as playing until stopped, or for its clip's length when not looping.
using System.Globalization;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        private bool m_playing;
        private float m_endTime;

        public bool isPlaying
        {
            get { return m_playing && (loop || Time.time < m_endTime); }
        }

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            m_playing = true;
            m_endTime = Time.time + clip.length;
            Engine.Log("sound: " + clip.name + " (volume " + volume.ToString("F2", CultureInfo.InvariantCulture)
                + (loop ? ", loop)" : ")"));
        }

        public void Stop()
        {
            m_playing = false;
        }
    }
}
