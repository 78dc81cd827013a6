// Part of the stand-in of the Unity engine: renderers, materials and shaders (settings kept; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        // Every shader name is known: the one asked for is made the first time.
        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out Shader shader))
                s_Shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        [SerializeField] Shader m_Shader;

        Material() { }

        public Material(Shader shader) { m_Shader = shader; }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            name = source.name;
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
    }

    public class Renderer : Component
    {
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] int m_SortingOrder;
        [SerializeField] Material[] m_Materials = new Material[0];
        internal bool m_Visible;  // OnBecameVisible sent, OnBecameInvisible not yet

        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }

        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); } }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Color m_Color = Color.white;

        public Color color { get { return m_Color; } set { m_Color = value; } }
    }
}
