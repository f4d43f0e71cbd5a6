// Stand-in for the Unity engine (not Unity's code): UnityEvents and the pointer event interfaces.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> m_Calls = new List<Delegate>();

        public void RemoveAllListeners() { m_Calls.Clear(); }

        /// A new event of the same type with the same listeners; a listener on an object of the copied hierarchy goes to its copy.
        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            // Not Unity API: Unity's Instantiate copies only persistent listeners set in the
            // editor, while this copies every listener, including ones added with AddListener.
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate call in m_Calls)
            {
                Delegate rebound = null;
                foreach (Delegate single in call.GetInvocationList())
                {
                    Delegate d = single;
                    if (single.Target is Object target && map.TryGetValue(target, out Object clone))
                        d = Delegate.CreateDelegate(single.GetType(), clone, single.Method);
                    rebound = Delegate.Combine(rebound, d);
                }
                copy.m_Calls.Add(rebound);
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_Calls.Add(call); }

        public void Invoke()
        {
            foreach (Delegate d in m_Calls.ToArray()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in m_Calls.ToArray()) ((UnityAction<T0>)d)(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    /// <summary>
    /// Unity's PointerEventData is built from an EventSystem and also holds position, button and
    /// more; this stub has only delta.
    /// </summary>
    public class PointerEventData
    {
        public Vector2 delta { get; set; }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}
