// Stand-in for Unity (UnityEngine): not the engine; renderers, materials, shaders, meshes and lights hold the state the game sets and reads.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum LightRenderMode { Auto = 0, ForcePixel = 1, ForceVertex = 2 }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        // Every shader name resolves: there is no renderer, so a shader is only a named object.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            if (!s_shaders.TryGetValue(name, out s) || s == null) s_shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        Dictionary<string, float> m_floats = new Dictionary<string, float>();
        Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
        HashSet<string> m_keywords = new HashSet<string>();
        internal Renderer instanceOwner;

        // A material of the named shader starts with the shader's default color, white.
        public Material(Shader shader) { this.shader = shader; name = ""; m_colors["_Color"] = Color.white; }
        Material() : this(Shader.Find("Standard")) { }
        public Material(Material source) { CopyPropertiesFromMaterial(source); shader = source.shader; name = source.name; }

        public Shader shader { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        public void SetColor(string n, Color c) { m_colors[n] = c; }
        public Color GetColor(string n) { Color c; return m_colors.TryGetValue(n, out c) ? c : new Color(0, 0, 0, 0); }
        public void SetFloat(string n, float v) { m_floats[n] = v; }
        public float GetFloat(string n) { float v; return m_floats.TryGetValue(n, out v) ? v : 0f; }
        public void SetTexture(string n, Texture t) { m_textures[n] = t; }
        public Texture GetTexture(string n) { Texture t; return m_textures.TryGetValue(n, out t) ? t : null; }
        // Scale and offset live in the texture's "_ST" vector (xy scale, zw offset), as in Unity's shaders.
        public Vector2 GetTextureScale(string n) { Vector4 st; return m_vectors.TryGetValue(n + "_ST", out st) ? new Vector2(st.x, st.y) : Vector2.one; }
        public Vector2 GetTextureOffset(string n) { Vector4 st; return m_vectors.TryGetValue(n + "_ST", out st) ? new Vector2(st.z, st.w) : Vector2.zero; }
        public void SetTextureScale(string n, Vector2 s) { Vector2 o = GetTextureOffset(n); m_vectors[n + "_ST"] = new Vector4(s.x, s.y, o.x, o.y); }
        public void SetTextureOffset(string n, Vector2 o) { Vector2 s = GetTextureScale(n); m_vectors[n + "_ST"] = new Vector4(s.x, s.y, o.x, o.y); }
        public void EnableKeyword(string k) { m_keywords.Add(k); }
        public void DisableKeyword(string k) { m_keywords.Remove(k); }

        public void CopyPropertiesFromMaterial(Material m)
        {
            m_colors = new Dictionary<string, Color>(m.m_colors);
            m_floats = new Dictionary<string, float>(m.m_floats);
            m_textures = new Dictionary<string, Texture>(m.m_textures);
            m_vectors = new Dictionary<string, Vector4>(m.m_vectors);
            m_keywords = new HashSet<string>(m.m_keywords);
        }

        internal override Object CloneAsset()
        {
            var copy = (Material)base.CloneAsset();
            copy.CopyPropertiesFromMaterial(this);
            copy.instanceOwner = null;
            return copy;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0], m_normals = new Vector3[0];
        Vector2[] m_uv = new Vector2[0];
        Color[] m_colors = new Color[0];
        int[] m_triangles = new int[0];
        internal MeshFilter instanceOwner;

        public Mesh() { name = ""; }

        // Arrays are copied in and out, as Unity's mesh API does.
        public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); RecalculateBounds(); } }
        public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
        public Color[] colors { get { return (Color[])m_colors.Clone(); } set { m_colors = (Color[])(value ?? new Color[0]).Clone(); } }
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 lo = m_vertices[0], hi = m_vertices[0];
            foreach (var v in m_vertices) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
            var b = new Bounds(); b.SetMinMax(lo, hi); bounds = b;
        }
        // Reorders data for the GPU in Unity; with no GPU the order is kept.
        public void Optimize() { }
        public void Clear() { m_vertices = new Vector3[0]; m_normals = new Vector3[0]; m_uv = new Vector2[0]; m_colors = new Color[0]; m_triangles = new int[0]; bounds = new Bounds(); }

        /// <summary>
        /// The mergeSubMeshes argument is ignored, so every entry always goes into one triangle
        /// list. Unity does that only when the argument is true; when it is false, Unity keeps one
        /// submesh per entry.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var v = new List<Vector3>(); var n = new List<Vector3>(); var uv = new List<Vector2>(); var t = new List<int>();
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                Mesh m = ci.mesh; int offset = v.Count;
                Matrix4x4 mat = useMatrices ? ci.transform : Matrix4x4.identity;
                foreach (var p in m.m_vertices) v.Add(mat.MultiplyPoint3x4(p));
                foreach (var p in m.m_normals) n.Add(mat.MultiplyVector(p).normalized);
                for (int i = 0; i < m.m_vertices.Length; i++) uv.Add(i < m.m_uv.Length ? m.m_uv[i] : Vector2.zero);
                foreach (var i in m.m_triangles) t.Add(i + offset);
            }
            m_vertices = v.ToArray(); m_normals = n.Count == v.Count ? n.ToArray() : new Vector3[0]; m_uv = uv.ToArray(); m_triangles = t.ToArray(); m_colors = new Color[0];
            RecalculateBounds();
        }

        internal override Object CloneAsset()
        {
            var c = (Mesh)base.CloneAsset();
            c.m_vertices = (Vector3[])m_vertices.Clone(); c.m_normals = (Vector3[])m_normals.Clone(); c.m_uv = (Vector2[])m_uv.Clone();
            c.m_colors = (Color[])m_colors.Clone(); c.m_triangles = (int[])m_triangles.Clone(); c.instanceOwner = null;
            return c;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        // First read gives this filter its own copy of the shared mesh (or a new empty mesh), as Unity does.
        public Mesh mesh
        {
            get
            {
                Mesh m = sharedMesh;
                if (m == null) { m = new Mesh(); m.instanceOwner = this; sharedMesh = m; }
                else if (!ReferenceEquals(m.instanceOwner, this)) { m = (Mesh)m.CloneAsset(); m.name = sharedMesh.name + " Instance"; m.instanceOwner = this; sharedMesh = m; }
                return m;
            }
            set { if (value != null) value.instanceOwner = this; sharedMesh = value; }
        }
    }

    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];
        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        /// <summary>
        /// The sorting layer name and ID are stored separately here, so setting one leaves the
        /// other unchanged. In Unity, setting either one also updates the other.
        /// </summary>
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; }
        }
        public Material[] sharedMaterials { get { return (Material[])m_materials.Clone(); } set { m_materials = (Material[])(value ?? new Material[0]).Clone(); } }

        // Reading material(s) gives this renderer its own copies of the shared materials, as Unity does; assigned ones count as its own.
        public Material material
        {
            get { return m_materials.Length == 0 ? null : Own(0); }
            set { sharedMaterial = value; if (value != null) value.instanceOwner = this; }
        }
        public Material[] materials
        {
            get { for (int i = 0; i < m_materials.Length; i++) Own(i); return (Material[])m_materials.Clone(); }
            set { sharedMaterials = value; foreach (var m in m_materials) if (m != null) m.instanceOwner = this; }
        }
        Material Own(int i)
        {
            Material m = m_materials[i];
            if (m == null || ReferenceEquals(m.instanceOwner, this)) return m;
            var c = (Material)m.CloneAsset(); c.name = m.name + " (Instance)"; c.instanceOwner = this;
            return m_materials[i] = c;
        }

        // World bounds of what is drawn: the mesh (MeshRenderer) or sprite (SpriteRenderer) through the transform.
        public Bounds bounds
        {
            get
            {
                Bounds lb;
                if (!LocalBounds(out lb)) return new Bounds(transform.position, Vector3.zero);
                return Collider.TransformBox(transform.localToWorldMatrix, lb.center, lb.size);
            }
        }
        internal virtual bool LocalBounds(out Bounds b)
        {
            var f = GetComponent<MeshFilter>();
            Mesh m = f != null ? f.sharedMesh : null;
            b = m != null ? m.bounds : new Bounds();
            return m != null;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        internal override bool LocalBounds(out Bounds b)
        {
            if (sprite == null) { b = new Bounds(); return false; }
            b = sprite.bounds; return true;
        }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public int cullingMask { get; set; } = -1;
        public LightShadows shadows { get; set; }
        public LightRenderMode renderMode { get; set; }
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Color ambientSkyColor { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
        public static float ambientIntensity { get; set; } = 1f;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        // Editor-only drawing: nothing is shown outside the editor.
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
