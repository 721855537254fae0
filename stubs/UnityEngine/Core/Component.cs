// Stand-in for Unity's Component, Behaviour and MonoBehaviour (engine core), with coroutines and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour) Host.Refresh((MonoBehaviour)this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_running, m_started;  // m_running: OnEnable called, OnDisable not yet
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();
        readonly List<Invocation> m_invokes = new List<Invocation>();

        class Invocation
        {
            public string name;
            public float time, rate;
        }

        // Runs to the first yield now; the rest in the frame's coroutine phase.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { routine = routine };
            m_coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_coroutines) c.done = true;
            m_coroutines.Clear();
        }

        // Steps the coroutines whose wait is over.
        internal void StepCoroutines()
        {
            foreach (Coroutine c in m_coroutines.ToArray())
                if (!c.done && c.Ready()) c.Step();
            m_coroutines.RemoveAll(c => c.done);
        }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            m_invokes.Add(new Invocation { name = methodName, time = Time.time + time, rate = repeatRate });
        }

        internal void RunInvokes()
        {
            foreach (Invocation i in m_invokes.ToArray())
            {
                if (i.time > Time.time || !m_invokes.Contains(i)) continue;
                if (i.rate > 0) i.time += i.rate;
                else m_invokes.Remove(i);
                MethodInfo m = Host.FindMessage(GetType(), i.name, null, false);
                if (m == null) Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + i.name + " couldn't be called.");
                else Host.Invoke(this, m, null);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal bool done;
        object m_wait;
        float m_resume;
        int m_frame = -1;

        internal bool Ready()
        {
            if (m_frame == Time.frameCount) return false;
            if (m_wait is WaitForSeconds) return Time.time >= m_resume;
            if (m_wait is AsyncOperation) return ((AsyncOperation)m_wait).isDone;
            // Any other yielded value, another Coroutine included, resumes on the next frame here;
            // Unity waits for a yielded Coroutine to finish.
            return true;
        }

        internal void Step()
        {
            m_frame = Time.frameCount;
            try
            {
                if (!routine.MoveNext()) { done = true; return; }
            }
            catch (Exception e)
            {
                Host.LogException(e);
                done = true;
                return;
            }
            m_wait = routine.Current;
            if (m_wait is WaitForSeconds) m_resume = Time.time + ((WaitForSeconds)m_wait).m_Seconds;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    // A scene load: progress rises over a few frames, then the scene is built (Host.Step).
    public class AsyncOperation : YieldInstruction
    {
        internal string m_scene;
        internal bool m_additive;

        public float progress { get; internal set; }
        public bool isDone { get; internal set; }

        /// <summary>
        /// Progress climbs 0.3 a frame and is capped at 0.9: 0.3, 0.6, then 0.9, and the fourth
        /// Advance builds the scene. There is no allowSceneActivation, so unlike Unity a load can't
        /// be held at 0.9.
        /// </summary>
        internal void Advance()
        {
            if (progress < 0.9f)
            {
                progress = Math.Min(0.9f, progress + 0.3f);
                return;
            }
            Host.s_loads.Remove(this);
            Host.BuildScene(m_scene, m_additive);
            progress = 1f;
            isDone = true;
        }
    }
}
