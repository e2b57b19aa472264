// Stand-in for UnityEngine.Animator and AnimatorStateInfo (Unity engine): named clips of a length
// with events (a method name at a time, called on every MonoBehaviour of the Animator's GameObject),
// advanced once a frame by the frame driver. Prefab shape: "m_clips": [{ "name", "length", "loop",
// "events": [{ "time", "function" }] }], "m_entryClip" (played when the GameObject becomes active).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        public class Clip
        {
            public string name = "";
            public float length;
            public bool loop;
            public List<ClipEvent> events = new List<ClipEvent>();
        }

        [Serializable]
        public class ClipEvent
        {
            public float time;
            public string function = "";
        }

        [SerializeField] private List<Clip> m_clips = new List<Clip>();
        [SerializeField] private string m_entryClip = "";
        [NonSerialized] private Clip m_current;
        [NonSerialized] private float m_time;
        [NonSerialized] private bool m_fresh;   // just played: events at time 0 are still due

        private void OnEnable()
        {
            m_current = null;
            if (!string.IsNullOrEmpty(m_entryClip)) Play(m_entryClip);
        }

        /// Plays the named clip from its start, unless it is the one playing.
        public void Play(string p_stateName, int p_layer = -1)
        {
            Clip l_clip = m_clips.Find(p_c => p_c.name == p_stateName);
            if (l_clip == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found: " + p_stateName + " (" + name + ")");
                return;
            }
            if (l_clip == m_current) return;
            m_current = l_clip;
            m_time = 0f;
            m_fresh = true;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int p_layer)
        {
            if (m_current == null) return new AnimatorStateInfo(null, 0f);
            float l_normalized = m_current.length > 0f ? m_time / m_current.length : 1f;
            return new AnimatorStateInfo(m_current.name, l_normalized);
        }

        internal void Advance(float p_delta)
        {
            Clip l_clip = m_current;
            if (l_clip == null) return;
            float l_from = m_fresh ? -1f : m_time;
            m_fresh = false;
            float l_to = m_time + p_delta;
            if (l_clip.loop && l_clip.length > 0f)
            {
                // Each pass over the end fires the remaining events and starts the next loop.
                while (l_to >= l_clip.length && m_current == l_clip)
                {
                    Fire(l_clip, l_from, l_clip.length);
                    l_to -= l_clip.length;
                    l_from = -1f;
                }
                if (m_current != l_clip) return;
                m_time = l_to;
                Fire(l_clip, l_from, l_to);
                return;
            }
            m_time = Math.Min(l_to, l_clip.length);
            if (l_from < l_clip.length || l_from < 0f) Fire(l_clip, l_from, m_time);
        }

        /// Events with l_from &lt; time &lt;= l_to (both shifted by a little for float sums), in order, while this clip is still the current one.
        private void Fire(Clip p_clip, float p_from, float p_to)
        {
            foreach (ClipEvent l_event in p_clip.events.ToArray())
            {
                if (m_current != p_clip || m_destroyed) return;
                if (l_event.time <= p_from + 1e-4f || l_event.time > p_to + 1e-4f) continue;
                bool l_received = false;
                foreach (MonoBehaviour l_mb in gameObject.GetComponents<MonoBehaviour>())
                    l_received |= Engine.Call(l_mb, l_event.function);
                if (!l_received) Debug.LogError("AnimationEvent '" + l_event.function + "' on '" + name + "' has no receiver.");
            }
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_name;
        public float normalizedTime { get; }

        internal AnimatorStateInfo(string p_name, float p_normalizedTime)
        {
            m_name = p_name;
            normalizedTime = p_normalizedTime;
        }

        public bool IsName(string p_name) { return m_name != null && (p_name == m_name || p_name.EndsWith("." + m_name)); }
    }
}
