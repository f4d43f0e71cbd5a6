// Stand-in for the Unity engine (not Unity's code): behaviours, messages by name, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool awoken, enableSent, started;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Scene.Refresh(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && !destroyed && !destroying && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (destroyed || destroying || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, routine = routine };
            Scene.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Scene.coroutines)
                if (ReferenceEquals(c.owner, this) && c.routine == routine) c.done = true;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.owner, this)) routine.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Scene.coroutines)
                if (ReferenceEquals(c.owner, this)) c.done = true;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// A running coroutine: stepped once at start, then once a frame after Update when its wait is over.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        int lastFrame = -1;
        double resumeAt = -1;

        internal bool Ready
        {
            get
            {
                if (done || lastFrame == Scene.frame) return false;
                if (resumeAt >= 0) return Time.s_Time + 1e-6 >= resumeAt;
                return true;
            }
        }

        internal void Step()
        {
            lastFrame = Scene.frame;
            resumeAt = -1;
            object current;
            try
            {
                if (!routine.MoveNext()) { done = true; return; }
                current = routine.Current;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                done = true;
                return;
            }
            if (done) return;
            // Only WaitForSeconds sets a wait in this stub; any other yielded value, a Coroutine
            // included, resumes on the next frame, whereas Unity holds a coroutine that yields
            // another Coroutine until that one has finished.
            if (current is WaitForSeconds w) resumeAt = Time.s_Time + w.seconds;
        }
    }

    /// Sends a message by name: the first method of that name found from the most derived type up, any visibility.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsAbstract) { m = mi; break; }
            return cache[(type, name)] = m;
        }

        internal static bool Has(Component c, string name) { return Find(c.GetType(), name) != null; }

        internal static void Send(Component c, string name, object arg = null)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null) return;
            try
            {
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }
}
