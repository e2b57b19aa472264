// Stand-in for UnityEngine.MonoBehaviour, coroutines and their yield instructions, Time and Debug
// (Unity engine). Coroutines and invokes are run by Engine.Step.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator p_routine)
        {
            Coroutine l_co = new Coroutine(this, p_routine);
            if (!m_gameObject.m_live || m_destroyed || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                l_co.m_done = true;
                return l_co;
            }
            Engine.s_coroutines.Add(l_co);
            l_co.Resume();
            return l_co;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine l_co in Engine.s_coroutines)
                if (l_co.m_owner == this) l_co.m_done = true;
        }

        /// Calls the named method of this behaviour (any visibility, no arguments) after p_time seconds.
        public void Invoke(string p_methodName, float p_time)
        {
            Engine.s_invokes.Add(new Engine.InvokeCall { owner = this, method = p_methodName, time = Time.time + p_time });
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float p_seconds) { m_seconds = p_seconds; }
    }

    /// A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what the
    /// top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        private readonly System.Collections.Generic.Stack<IEnumerator> m_stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal bool m_done;
        private object m_wait;
        private float m_until;
        private int m_frame = -1;

        internal Coroutine(MonoBehaviour p_owner, IEnumerator p_routine)
        {
            m_owner = p_owner;
            m_stack.Push(p_routine);
        }

        /// Whether what it waits for is over: never in the frame it yielded, then by the instruction.
        internal bool Ready()
        {
            if (m_frame < 0) return true;
            if (Time.frameCount <= m_frame) return false;
            switch (m_wait)
            {
                case WaitForSeconds _: return Time.time >= m_until - 1e-5f;
                case Coroutine l_co: return l_co.m_done;
                case AsyncOperation l_op: return l_op.isDone;
                case null: return true;
            }
            // A yielded object of any other type that has a public bool isDone is waited on until
            // that turns true, and one without it resumes the next frame; Unity resumes the next
            // frame for every object it does not recognise.
            PropertyInfo l_done = m_wait.GetType().GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
            return l_done == null || l_done.PropertyType != typeof(bool) || (bool)l_done.GetValue(m_wait);
        }

        internal void Resume()
        {
            while (!m_done)
            {
                IEnumerator l_top = m_stack.Peek();
                bool l_moved;
                try { l_moved = l_top.MoveNext(); }
                catch (Exception l_e) { Engine.LogException(l_e); m_done = true; return; }
                if (!l_moved)
                {
                    m_stack.Pop();
                    if (m_stack.Count == 0) m_done = true;
                    continue;
                }
                object l_yield = l_top.Current;
                if (l_yield is IEnumerator l_nested) { m_stack.Push(l_nested); continue; }
                m_wait = l_yield;
                m_frame = Time.frameCount;
                if (l_yield is WaitForSeconds l_seconds) m_until = Time.time + l_seconds.m_seconds;
                return;
            }
        }
    }

    /// A background operation (scene load or unload): done from a later frame on.
    public class AsyncOperation : YieldInstruction
    {
        internal int m_frame;
        internal Action m_onDone;
        public bool isDone { get; internal set; }

        internal AsyncOperation(Action p_onDone)
        {
            m_frame = Time.frameCount;
            m_onDone = p_onDone;
            Engine.s_operations.Add(this);
        }

        internal void Finish()
        {
            isDone = true;
            m_onDone?.Invoke();
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    /// Every line goes to Engine.Log; warnings and errors are marked.
    public static class Debug
    {
        public static void Log(object p_message) { Engine.Log(Text(p_message)); }
        public static void LogWarning(object p_message) { Engine.Log("Warning: " + Text(p_message)); }
        public static void LogError(object p_message) { Engine.Log("Error: " + Text(p_message)); }
        public static void LogFormat(string p_format, params object[] p_args) { Log(string.Format(p_format, p_args)); }
        public static void LogWarningFormat(string p_format, params object[] p_args) { LogWarning(string.Format(p_format, p_args)); }

        private static string Text(object p_message) { return p_message == null ? "Null" : p_message.ToString(); }
    }
}
