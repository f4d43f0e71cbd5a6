// Stand-in for the Unity engine (not Unity's code): the scene's state, the frame loop, and a driver of its own (not Unity's API) for the start and the tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// All live GameObjects (scene and prefabs, in creation order), coroutines, and the frame loop.
    internal static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool loading;
        internal static int frame;
        internal static Action inputEvents;

        internal static List<GameObject> Roots()
        {
            var list = new List<GameObject>();
            foreach (GameObject go in objects)
                if ((object)go.transform.m_Parent == null && go.InScene) list.Add(go);
            return list;
        }

        internal static IEnumerable<Component> LiveComponents(Type type)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.InScene || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components.ToArray())
                    if (!c.destroyed && !c.destroying && type.IsInstanceOfType(c)) yield return c;
            }
        }

        static List<T> All<T>() where T : Component
        {
            var list = new List<T>();
            foreach (GameObject go in objects)
                if (go.InScene)
                    foreach (Component c in go.m_Components)
                        if (c is T t) list.Add(t);
            return list;
        }

        /// Sends Awake / OnEnable / OnDisable as the behaviour's state asks, and stops its coroutines when its object is inactive.
        internal static void Refresh(Behaviour b)
        {
            if (loading || b.destroyed || b.destroying || !b.gameObject.InScene) return;
            GameObject go = b.gameObject;
            if (!b.awoken && go.activeInHierarchy)
            {
                b.awoken = true;
                Messages.Send(b, "Awake");
            }
            bool want = b.isActiveAndEnabled;
            if (want && !b.enableSent)
            {
                b.enableSent = true;
                Messages.Send(b, "OnEnable");
            }
            else if (!want && b.enableSent)
            {
                b.enableSent = false;
                Messages.Send(b, "OnDisable");
            }
            if (!go.activeInHierarchy && b is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        internal static void RefreshNode(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is Behaviour b && ReferenceEquals(c.m_GameObject, go)) Refresh(b);
        }

        internal static void RefreshTree(GameObject go)
        {
            if (loading || !go.InScene) return;
            RefreshNode(go);
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (ReferenceEquals(child.m_Parent, go.transform)) RefreshTree(child.gameObject);
        }

        internal static void SendAll(string message, Func<MonoBehaviour, bool> when, object arg = null)
        {
            foreach (MonoBehaviour mb in All<MonoBehaviour>())
                if (Messages.Has(mb, message) && mb.gameObject.InScene && when(mb)) Messages.Send(mb, message, arg);
        }

        internal static void RunFrame(float dt)
        {
            frame++;
            Time.Advance(dt);
            foreach (MonoBehaviour mb in All<MonoBehaviour>())
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled && mb.gameObject.InScene)
                {
                    mb.started = true;
                    Messages.Send(mb, "Start");
                }
            Action events = inputEvents;
            inputEvents = null;
            events?.Invoke();
            SendAll("Update", mb => mb.started && mb.isActiveAndEnabled);
            foreach (Coroutine c in coroutines.ToArray())
                if (c.Ready && c.owner.gameObject.InScene) c.Step();
            coroutines.RemoveAll(c => c.done);
            SendAll("LateUpdate", mb => mb.started && mb.isActiveAndEnabled);
            foreach (AudioSource a in All<AudioSource>())
                if (a.isActiveAndEnabled) a.Advance(dt);
            foreach (ParticleSystem p in All<ParticleSystem>())
                if (p.gameObject.activeInHierarchy) p.Advance(dt);
            Input.EndFrame();
        }
    }
}

namespace StandIn
{
    /// Runs the stand-in engine: scene loading, frames, taps and drags. Not part of Unity's API.
    public static class Driver
    {
        const float DefaultFrameTime = 1f / 30f;

        /// Game time of one frame, in seconds.
        public static float FrameTime { get; set; } = DefaultFrameTime;

        /// From here to EndLoad, objects are built with no messages, as a scene file is read.
        public static void BeginLoad() { Scene.loading = true; }

        /// Sends Awake then OnEnable to every component of every object active in the scene, in creation order.
        public static void EndLoad()
        {
            Scene.loading = false;
            foreach (GameObject go in Scene.objects.ToArray())
                if (go.InScene) Scene.RefreshNode(go);
        }

        /// Takes go out of the scene: no messages, not found, not a root. Instantiate makes live copies of it.
        public static void Prefab(GameObject go)
        {
            Transform t = go.transform;
            if ((object)t.m_Parent != null)
            {
                t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
            }
            go.isPrefab = true;
        }

        /// Runs one frame: Start for the new, input events, Update, coroutines, LateUpdate; then time, audio and particles move on.
        public static void Frame() { Scene.RunFrame(FrameTime); }

        /// Runs frames until that much game time has passed.
        public static void Run(float seconds)
        {
            double elapsed = 0;
            while (elapsed < seconds - FrameTime * 1e-3)
            {
                Frame();
                elapsed += FrameTime;
            }
        }

        static Vector2 Centre { get { return new Vector2(Screen.width / 2f, Screen.height / 2f); } }

        /// A click on go: button down for one frame, then up for one frame.
        public static void Tap(GameObject go) { Press(go, 0f, 0f, true); }

        /// A swipe on go by (dx, dy) screen pixels: down, five frames of moves, then up; no click.
        public static void Drag(GameObject go, float dx, float dy) { Press(go, dx, dy, false); }

        /// Button down on go for one frame, moves while held (a drag), then up for one frame,
        /// with a click when it is a tap.
        static void Press(GameObject go, float dx, float dy, bool click)
        {
            int steps = click ? 0 : 5;
            Vector2 start = Centre;
            Vector2 step = new Vector2(dx / 5, dy / 5);
            var data = new PointerEventData();
            bool ui = go.transform is RectTransform;
            bool mouse = !ui || go.GetComponent<Collider2D>() != null || go.GetComponent<Collider>() != null;
            bool pressed = false;

            Input.Press(start);
            Scene.inputEvents = () =>
            {
                pressed = Hit(go);
                if (!pressed) return;
                if (mouse) SendMouse(go, "OnMouseOver");
                if (ui)
                {
                    Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
                    Execute<IPointerDownHandler>(go, h => h.OnPointerDown(data));
                }
            };
            Frame();

            for (int i = 1; i <= steps; i++)
            {
                Input.Hold(start + step * i);
                Scene.inputEvents = () =>
                {
                    data.delta = step;
                    if (pressed && ui) Execute<IDragHandler>(go, h => h.OnDrag(data));
                };
                Frame();
            }

            Input.Release(start + new Vector2(dx, dy));
            Scene.inputEvents = () =>
            {
                data.delta = Vector2.zero;
                if (!pressed) return;
                if (ui)
                {
                    Execute<IPointerUpHandler>(go, h => h.OnPointerUp(data));
                    if (click) Execute<IPointerClickHandler>(go, h => h.OnPointerClick(data));
                    Execute<IPointerExitHandler>(go, h => h.OnPointerExit(data));
                }
                if (mouse) SendMouse(go, "OnMouseExit");
            };
            Frame();
        }

        /// Whether a pointer can reach go: in the scene, active, and under no CanvasGroup that blocks no raycasts.
        static bool Hit(GameObject go)
        {
            if (!go || !go.InScene || !go.activeInHierarchy) return false;
            for (Transform t = go.transform; (object)t != null; t = t.m_Parent)
            {
                var group = t.gameObject.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts) return false;
            }
            return true;
        }

        /// Runs a pointer event on the handlers of go, or of its nearest parent that has one (as Unity's event system does).
        static void Execute<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            if (!go) return;
            for (Transform t = go.transform; (object)t != null; t = t.m_Parent)
            {
                var handlers = new List<T>();
                foreach (Component c in t.gameObject.m_Components)
                    if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(h);
                if (handlers.Count == 0) continue;
                foreach (T h in handlers)
                {
                    try { call(h); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                return;
            }
        }

        static void SendMouse(GameObject go, string message)
        {
            if (!go) return;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled) Messages.Send(mb, message);
        }

        /// Sends OnApplicationPause(paused) to every active behaviour, as when the app goes to the background or comes back.
        public static void ApplicationPause(bool paused)
        {
            Scene.SendAll("OnApplicationPause", mb => mb.isActiveAndEnabled, paused);
        }

        /// An object by path: names from a root joined by '/'; a segment that is a number picks a child by index. Null if not found.
        public static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            Transform current = null;
            foreach (string part in path.Split('/'))
            {
                var candidates = new List<Transform>();
                if (current == null) foreach (GameObject go in Scene.Roots()) candidates.Add(go.transform);
                else candidates.AddRange(current.m_Children);
                Transform next = null;
                if (int.TryParse(part, NumberStyles.None, CultureInfo.InvariantCulture, out int index))
                {
                    if (index < candidates.Count) next = candidates[index];
                }
                else
                {
                    foreach (Transform t in candidates)
                        if (t.name == part) { next = t; break; }
                }
                if (next == null) return null;
                current = next;
            }
            return current.gameObject;
        }

        /// Destroys everything (no messages), forgets prefabs, and resets time, input, random seed, ad result and PlayerPrefs' in-memory copy.
        public static void Clear()
        {
            foreach (GameObject go in Scene.objects.ToArray())
            {
                foreach (Component c in go.m_Components) c.destroyed = true;
                go.destroyed = true;
            }
            Scene.objects.Clear();
            Scene.coroutines.Clear();
            Scene.loading = false;
            Scene.frame = 0;
            Scene.inputEvents = null;
            FrameTime = DefaultFrameTime;
            Time.Reset();
            Input.Reset();
            UnityEngine.Random.Reset();
            PlayerPrefs.Forget();
            Application.Reset();
            Advertisement.Reset();
        }
    }
}
