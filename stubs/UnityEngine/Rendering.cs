// Stand-in for the Unity engine (not Unity's code): camera, renderers, materials, particles, textures, sprites, colliders, canvas groups, text assets.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Holds only the state the tests set and read; none of these types draws anything.
    /// </summary>
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// This stub returns the screen point unchanged, where Unity maps it through the camera's
        /// projection into world space.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public class Material : Object
    {
        [SerializeField] Color m_Color = Color.white;
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public Color color { get { return m_Color; } set { m_Color = value; } }

        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out float v) ? v : 0f; }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
    }

    public class Renderer : Component
    {
        Material m_Material;
        [SerializeField] ShadowCastingMode m_ShadowCastingMode = ShadowCastingMode.On;
        [SerializeField] bool m_ReceiveShadows = true;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] int m_SortingOrder;

        /// This renderer's own material, made on first use.
        public Material material
        {
            get
            {
                if (m_Material == null)
                    m_Material = new Material();
                return m_Material;
            }
        }

        public ShadowCastingMode shadowCastingMode { get { return m_ShadowCastingMode; } set { m_ShadowCastingMode = value; } }
        public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }

    public class MeshRenderer : Renderer { }

    /// Plays for duration seconds of game time.
    public sealed class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 1f;
        float m_Remaining;
        bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }

        public void Play() { m_Playing = true; m_Remaining = m_Duration; }
        public void Stop() { m_Playing = false; m_Remaining = 0f; }

        internal void Advance(float dt)
        {
            if (!m_Playing) return;
            m_Remaining -= dt;
            if (m_Remaining <= 1e-6f) Stop();
        }
    }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    /// A blank white texture.
    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
        /// <summary>
        /// This stub always gives white, whatever the coordinates, where Unity returns the
        /// texture's pixel at x, y.
        /// </summary>
        public Color GetPixel(int x, int y) { return Color.white; }
    }

    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        public Texture2D texture { get { return m_Texture; } }

        /// <summary>
        /// This stub ignores rect and pivot, where Unity cuts the sprite from that rect of the
        /// texture and places its origin at pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { m_Texture = texture }; }
    }

    public class Collider : Component { }
    public class BoxCollider : Collider { }
    public class Collider2D : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;
        public TextAsset(string text) { m_Text = text ?? ""; }
        public string text { get { return m_Text; } }
    }
}
