// Stand-in for the Unity engine (not Unity's code): shaders (the list in <dataPath>/shaders.txt),
// materials with their properties, textures that keep their pixels (PNG and JPEG through
// StbImageSharp, PNG out through StbImageWriteSharp), meshes, renderers, cameras and lights.
// There is no renderer: Render, DrawMesh, DrawTexture and Blit draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, ARGB32 = 5, DXT1 = 10 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3 }
    public enum LightRenderMode { Auto, ForcePixel, ForceVertex }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    /// <summary>One instance per known name; the names and their properties come from shaders.txt.</summary>
    public class Shader : Object
    {
        static Dictionary<string, Shader> known;
        static string knownFrom;
        internal HashSet<string> properties = new HashSet<string>();

        /// <summary>
        /// Only names listed in a shaders.txt file under Application.dataPath are found, and the
        /// list is read again whenever dataPath changes. Any other name gives null. Unity's
        /// Shader.Find reads no such file.
        /// </summary>
        public static Shader Find(string name)
        {
            if (known == null || knownFrom != Application.dataPath)
            {
                knownFrom = Application.dataPath;
                known = new Dictionary<string, Shader>();
                string list = Path.Combine(Application.dataPath ?? "", "shaders.txt");
                if (File.Exists(list))
                    foreach (string line in File.ReadAllLines(list))
                    {
                        int i = line.IndexOf(':');
                        if (i <= 0 || line.StartsWith("#")) continue;
                        Shader s = new Shader { name = line.Substring(0, i).Trim() };
                        foreach (string p in line.Substring(i + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) s.properties.Add(p);
                        known[s.name] = s;
                    }
            }
            Shader r;
            return name != null && known.TryGetValue(name, out r) ? r : null;
        }
    }

    public class Material : Object
    {
        Shader m_shader;
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Material(Shader shader) { m_shader = shader; name = ""; }
        public Material(Material source)
        {
            if (source == null) return;
            CopyFrom(source);
            name = source.name;
        }
        void CopyFrom(Material s)
        {
            m_shader = s.m_shader;
            foreach (var kv in s.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in s.textures) textures[kv.Key] = kv.Value;
            foreach (var kv in s.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in s.scales) scales[kv.Key] = kv.Value;
            foreach (var kv in s.offsets) offsets[kv.Key] = kv.Value;
        }
        internal override Object CloneForInstantiate() { Material m = new Material((Shader)null); m.CopyFrom(this); m.name = name; return m; }

        public Shader shader { get { return m_shader; } set { m_shader = value; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        /// <summary>
        /// Answers from the property names that shaders.txt lists for the shader, and gives false
        /// when the material has no shader. Unity asks the shader itself.
        /// </summary>
        public bool HasProperty(string propertyName) { return m_shader != null && m_shader.properties.Contains(propertyName); }
        public Color GetColor(string p) { Color c; return colors.TryGetValue(p, out c) ? c : (p == "_Color" ? Color.white : Color.black); }
        public void SetColor(string p, Color c) { colors[p] = c; }
        public Texture GetTexture(string p) { Texture t; return textures.TryGetValue(p, out t) ? t : null; }
        public void SetTexture(string p, Texture t) { textures[p] = t; }
        public float GetFloat(string p) { float f; return floats.TryGetValue(p, out f) ? f : 0f; }
        public void SetFloat(string p, float f) { floats[p] = f; }
        public Vector2 GetTextureScale(string p) { Vector2 v; return scales.TryGetValue(p, out v) ? v : Vector2.one; }
        public void SetTextureScale(string p, Vector2 v) { scales[p] = v; }
        public Vector2 GetTextureOffset(string p) { Vector2 v; return offsets.TryGetValue(p, out v) ? v : Vector2.zero; }
        public void SetTextureOffset(string p, Vector2 v) { offsets[p] = v; }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public int anisoLevel;
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode;
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    /// <summary>Keeps its pixels, rows from the bottom as in Unity; one mip level.</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; private set; }
        /// <summary>
        /// Always 1, even for a texture made with mipmap true, whereas Unity counts the texture's
        /// mip levels. The miplevel arguments below are likewise ignored, so every level reads and
        /// writes the one full-size array.
        /// </summary>
        public int mipmapCount { get { return 1; } }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color[width * height];
        }
        internal override Object CloneForInstantiate()
        {
            Texture2D t = (Texture2D)base.CloneForInstantiate();
            t.pixels = (Color[])pixels.Clone();
            return t;
        }

        int Index(int x, int y)
        {
            x = wrapMode == TextureWrapMode.Repeat ? ((x % width) + width) % width : Mathf.Clamp(x, 0, width - 1);
            y = wrapMode == TextureWrapMode.Repeat ? ((y % height) + height) % height : Mathf.Clamp(y, 0, height - 1);
            return y * width + x;
        }
        public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
        /// <summary>
        /// Coordinates outside the texture are ignored here. Unity clamps or repeats them according
        /// to wrapMode, as GetPixel above does.
        /// </summary>
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public Color[] GetPixels(int miplevel) { return GetPixels(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) { return GetPixels(x, y, blockWidth, blockHeight, 0); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel)
        {
            Color[] r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = pixels[(y + j) * width + x + i];
            return r;
        }
        public void SetPixels(Color[] colors) { SetPixels(colors, 0); }
        public void SetPixels(Color[] colors, int miplevel) { if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height"); pixels = (Color[])colors.Clone(); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) { SetPixels(x, y, blockWidth, blockHeight, colors, 0); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
        }
        /// <summary>
        /// Does nothing; GetPixel and EncodeToPNG read the pixel array directly. In Unity, Apply
        /// uploads changed pixels to the graphics card.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color[width * height];
            return true;
        }

        /// <summary>Decodes PNG or JPEG bytes; the texture takes the image's size.</summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            width = img.Width; height = img.Height;
            format = img.SourceComp == StbImageSharp.ColorComponents.RedGreenBlueAlpha || img.SourceComp == StbImageSharp.ColorComponents.GreyAlpha ? TextureFormat.ARGB32 : TextureFormat.RGB24;
            if (data.Length > 1 && data[0] == 0x89) format = TextureFormat.ARGB32;
            pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int s = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color(img.Data[s] / 255f, img.Data[s + 1] / 255f, img.Data[s + 2] / 255f, img.Data[s + 3] / 255f);
                }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            byte[] raw = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    int d = ((height - 1 - y) * width + x) * 4;
                    raw[d] = B(c.r); raw[d + 1] = B(c.g); raw[d + 2] = B(c.b); raw[d + 3] = B(c.a);
                }
            using (MemoryStream ms = new MemoryStream())
            {
                new ImageWriter().WritePng(raw, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }
        static byte B(float f) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f); }

        /// <summary>Copies from the screen, which is blank (opaque black) without a renderer.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.black);
        }
    }

    public class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Vector2[] uv1 = new Vector2[0];
        public int[] triangles = new int[0];
        public Bounds bounds;

        public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public int vertexCount { get { return m_vertices.Length; } }
        /// <summary>
        /// Fixed at 1, since the mesh keeps a single triangle list. Unity reports the mesh's real
        /// number of submeshes.
        /// </summary>
        public int subMeshCount { get { return 1; } }
        public void Clear() { m_vertices = new Vector3[0]; uv = new Vector2[0]; uv1 = new Vector2[0]; triangles = new int[0]; bounds = new Bounds(); }
        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(m_vertices[0], Vector3.zero);
            foreach (Vector3 v in m_vertices) b.Encapsulate(v);
            bounds = b;
        }
        internal override Object CloneForInstantiate()
        {
            Mesh m = new Mesh { name = name, uv = (Vector2[])uv.Clone(), uv1 = (Vector2[])uv1.Clone(), triangles = (int[])triangles.Clone() };
            m.vertices = m_vertices;
            return m;
        }

        /// <summary>Unity's primitives: a 10 x 10 plane in x/z, a unit cube, a sphere of radius 0.5.</summary>
        internal static Mesh Primitive(PrimitiveType type)
        {
            Mesh m = new Mesh { name = type.ToString() };
            List<Vector3> v = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> t = new List<int>();
            if (type == PrimitiveType.Plane)
            {
                v.AddRange(new[] { new Vector3(-5, 0, -5), new Vector3(5, 0, -5), new Vector3(5, 0, 5), new Vector3(-5, 0, 5) });
                uv.AddRange(new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) });
                t.AddRange(new[] { 0, 2, 1, 0, 3, 2 });
            }
            else if (type == PrimitiveType.Sphere)
            {
                const int rings = 8, segs = 12;
                for (int r = 0; r <= rings; r++)
                    for (int s = 0; s <= segs; s++)
                    {
                        double th = Math.PI * r / rings, ph = 2 * Math.PI * s / segs;
                        v.Add(new Vector3((float)(0.5 * Math.Sin(th) * Math.Cos(ph)), (float)(0.5 * Math.Cos(th)), (float)(0.5 * Math.Sin(th) * Math.Sin(ph))));
                        uv.Add(new Vector2((float)s / segs, 1f - (float)r / rings));
                    }
                for (int r = 0; r < rings; r++)
                    for (int s = 0; s < segs; s++)
                    {
                        int a = r * (segs + 1) + s, b = a + segs + 1;
                        t.AddRange(new[] { a, a + 1, b, b, a + 1, b + 1 });
                    }
            }
            else
            {
                Vector3[] n = { Vector3.forward, Vector3.back, Vector3.up, Vector3.down, Vector3.right, Vector3.left };
                foreach (Vector3 f in n)
                {
                    Vector3 a = Math.Abs(f.y) > 0.5f ? Vector3.right : Vector3.up;
                    Vector3 b = Vector3.Cross(f, a);
                    int i0 = v.Count;
                    v.Add((f - a - b) * 0.5f); v.Add((f + a - b) * 0.5f); v.Add((f + a + b) * 0.5f); v.Add((f - a + b) * 0.5f);
                    uv.AddRange(new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) });
                    t.AddRange(new[] { i0, i0 + 1, i0 + 2, i0, i0 + 2, i0 + 3 });
                }
            }
            m.vertices = v.ToArray(); m.uv = uv.ToArray(); m.uv1 = uv.ToArray(); m.triangles = t.ToArray();
            return m;
        }
    }

    public class MeshFilter : Component
    {
        Mesh m_mesh;
        bool owned;
        public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; owned = false; } }
        /// <summary>The filter's own copy of the shared mesh, made on first use.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_mesh != null && !owned) { m_mesh = (Mesh)m_mesh.CloneForInstantiate(); owned = true; }
                return m_mesh;
            }
            set { m_mesh = value; owned = true; }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public bool castShadows, receiveShadows;
        Material[] m_materials = new Material[0];
        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; }
        }
        /// <summary>
        /// Unity gives a renderer its own copy of the shared material the first time material is
        /// read. Here material returns the shared material itself, so a change reaches every
        /// renderer sharing it, and materials likewise gives the shared materials.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        public Material[] sharedMaterials { get { return (Material[])m_materials.Clone(); } set { m_materials = (Material[])value.Clone(); } }
        public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
        /// <summary>World bounds of the object's mesh.</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                if (mf == null || mf.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
                return mf.sharedMesh.bounds.Transformed(transform.localToWorldMatrix);
            }
        }
    }
    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
        public Rect rect = new Rect(0, 0, 1, 1);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
        public int cullingMask = -1;
        public RenderTexture targetTexture;
        public Matrix4x4 projectionMatrix;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.SceneObjects())
                    if (go.active && go.tag == "MainCamera") { Camera c = go.GetComponent<Camera>(); if (c != null && c.enabled) return c; }
                return null;
            }
        }
        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }
        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }
        public float aspect { get { return pixelWidth / pixelHeight; } }
        public void Render() { }
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane;
            rect = other.rect; clearFlags = other.clearFlags; backgroundColor = other.backgroundColor; cullingMask = other.cullingMask; depth = other.depth;
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
        }

        Vector3 LocalDirection(Vector3 screen)
        {
            Rect r = pixelRect;
            float nx = (screen.x - r.x) / r.width * 2f - 1f, ny = (screen.y - r.y) / r.height * 2f - 1f;
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(nx * t * aspect, ny * t, 1f);
        }
        /// <summary>The ray from the camera through a screen point (pixels from the bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 d = transform.rotation * LocalDirection(position);
            return new Ray(transform.position + d * nearClipPlane, d);
        }
        /// <summary>The point at the given depth (position.z) in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return transform.position + transform.rotation * (LocalDirection(position) * position.z); }
    }

    public class Light : Behaviour
    {
        public LightRenderMode renderMode;
        public float intensity = 1f;
        public Color color = Color.white;
    }

    public class GUIText : Behaviour { public string text = ""; }

    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest) { }
    }
}
