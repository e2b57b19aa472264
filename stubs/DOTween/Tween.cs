// Stand-in for DG.Tweening.Tween, Tweener, Sequence and the DOTween class (DOTween library): tweens that move
// a value over time on the engine's frame loop (Engine.onFrame, scaled delta time; Engine.onReset drops them).
// A tween takes its start value the first time it plays, runs its loops and then calls
// OnComplete and ends. A tween whose target object is destroyed ends without its callback.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal Action onComplete;
        internal bool inSequence;
        private float m_elapsed;
        private bool m_active = true;

        public abstract float duration { get; }

        // Infinite loops count as one pass where a length is needed.
        internal float fullDuration => duration * Math.Max(loops, 1);

        internal Tween()
        {
            TweenManager.add(this);
        }

        internal abstract void render(float p_time);

        internal virtual bool targetAlive => true;

        internal abstract bool started { get; }

        // Renders the state at p_time from the tween's beginning.
        internal void gotoTime(float p_time)
        {
            float l_t = p_time;
            if (duration <= 0f)
            {
                render(0f);
                return;
            }
            int l_loop = (int)(l_t / duration);
            float l_local = l_t - l_loop * duration;
            if (loops >= 0 && l_loop >= Math.Max(loops, 1))
            {
                l_loop = Math.Max(loops, 1) - 1;
                l_local = duration;
            }
            beginLoop(l_loop);
            render(l_local);
        }

        internal virtual void beginLoop(int p_loop) { }

        // Called by the manager once a frame for a tween that is not inside a sequence; false once it ended.
        internal bool advance(float p_deltaTime)
        {
            if (!m_active) return false;
            if (!targetAlive)
            {
                m_active = false;
                return false;
            }
            m_elapsed += p_deltaTime;
            if (loops >= 0 && m_elapsed >= fullDuration)
            {
                Complete();
                return false;
            }
            gotoTime(m_elapsed);
            return true;
        }

        public bool IsActive() => m_active;

        // Jumps to the end (an endless tween to the end of its current pass), calls OnComplete and ends.
        public void Complete(bool p_withCallbacks = false)
        {
            if (!m_active) return;
            m_active = false;
            if (targetAlive)
            {
                gotoTime(loops >= 0 ? fullDuration : ((int)Math.Max(0f, m_elapsed / Math.Max(duration, 1e-6f)) + 1) * duration);
            }
            onComplete?.Invoke();
        }
    }

    // A tween of one value from where it stands when it starts to an end value.
    public class Tweener : Tween
    {
        private readonly float m_duration;
        private readonly UnityEngine.Object m_target;
        private readonly Func<Action<float>> m_startup;
        private Action<float> m_apply;

        // p_startup reads the start value and returns what sets the value for an eased ratio 0..1.
        internal Tweener(UnityEngine.Object p_target, float p_duration, Func<Action<float>> p_startup)
        {
            m_target = p_target;
            m_duration = p_duration;
            m_startup = p_startup;
        }

        public override float duration => m_duration;

        internal override bool targetAlive => m_target == null ? (object)m_target == null : true;

        internal override bool started => m_apply != null;

        internal override void render(float p_time)
        {
            if (!targetAlive) return;
            if (m_apply == null) m_apply = m_startup();
            m_apply(Easing.evaluate(ease, m_duration <= 0f ? 1f : p_time / m_duration));
        }
    }

    // Tweens laid end to end on one timeline; the sequence's time runs linearly.
    public class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> m_entries = new List<KeyValuePair<float, Tween>>();
        private float m_duration;
        private int m_loop = -1;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public override float duration => m_duration;

        internal override bool started => m_loop >= 0;

        // Ends with the targets of its tweens (an endless pulse on a destroyed sprite goes with it).
        internal override bool targetAlive => m_entries.Count == 0 || m_entries.Exists(x => x.Value.targetAlive);

        public Sequence Append(Tween p_tween)
        {
            p_tween.inSequence = true;
            m_entries.Add(new KeyValuePair<float, Tween>(m_duration, p_tween));
            m_duration += p_tween.fullDuration;
            return this;
        }

        internal override void beginLoop(int p_loop)
        {
            if (p_loop == m_loop) return;
            if (m_loop >= 0)
            {
                // Finishes the pass that ended between two frames before the next one starts.
                render(m_duration);
            }
            m_loop = p_loop;
        }

        internal override void render(float p_time)
        {
            // Tweens not reached yet but already started go back to their start (latest first), then every
            // tween reached is set in timeline order, so the latest one started sets a shared value.
            for (int l_i = m_entries.Count - 1; l_i >= 0; l_i--)
            {
                Tween l_tween = m_entries[l_i].Value;
                if (m_entries[l_i].Key > p_time && l_tween.started) l_tween.gotoTime(0f);
            }
            foreach (KeyValuePair<float, Tween> l_entry in m_entries)
            {
                if (l_entry.Key > p_time) break;
                l_entry.Value.gotoTime(Math.Min(p_time - l_entry.Key, l_entry.Value.fullDuration));
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
    }

    internal static class TweenManager
    {
        private static readonly List<Tween> s_tweens = new List<Tween>();

        static TweenManager()
        {
            Engine.onFrame += update;
            Engine.onReset += () => s_tweens.Clear();
        }

        internal static void add(Tween p_tween) => s_tweens.Add(p_tween);

        private static void update()
        {
            foreach (Tween l_tween in s_tweens.ToArray())
            {
                if (l_tween.inSequence || !l_tween.advance(Time.deltaTime))
                {
                    s_tweens.Remove(l_tween);
                }
            }
        }
    }
}
