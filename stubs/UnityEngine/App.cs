// Stand-in for the Unity engine (not Unity's code): Application, Screen, Time, Debug, SystemInfo,
// Resources (read from <dataPath>/Resources), WWW (local files, http through .NET) and AssetBundle
// (a blank placeholder symbol, since the real bundles are art made in Unity).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5 }

    public static class Application
    {
        public static string dataPath { get; internal set; }
        /// <summary>
        /// Always false in this stub; Unity returns true while running inside the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Fixed to WindowsPlayer in this stub; Unity reports the platform the program actually
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
        public static string absoluteURL { get { return ""; } }
        public static string srcValue { get { return ""; } }
        public static bool runInBackground;
        public static int loadedLevel { get; internal set; }
        /// <summary>What OpenURL was asked to open, in order (there is no browser here).</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static void LoadLevel(int index) { Engine.pendingLevel = index; }
        public static void Quit() { Engine.quitRequested = true; }
        public static void CancelQuit() { Engine.quitCancelled = true; }
        public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("OpenURL: " + url); }

        /// <summary>Writes a real PNG of the screen's size; the screen is blank without a renderer.</summary>
        public static void CaptureScreenshot(string filename)
        {
            Texture2D shot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            shot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
            File.WriteAllBytes(filename, shot.EncodeToPNG());
        }
    }

    public struct Resolution { public int width, height; }

    public static class Screen
    {
        public static int width = 1024, height = 768;
        /// <summary>
        /// A fixed 1920x1080 in this stub; Unity gives the monitor's current resolution.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080 }; } }
        public static void SetResolution(int w, int h, bool fullscreen)
        {
            // In fullscreen this stub takes currentResolution and ignores w and h; Unity switches
            // to the requested w by h in fullscreen too.
            width = fullscreen ? currentResolution.width : w;
            height = fullscreen ? currentResolution.height : h;
            Debug.Log("Screen " + width + "x" + height + (fullscreen ? " fullscreen" : ""));
        }
    }

    public static class Time
    {
        static float levelStart;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// No smoothing in this stub: it is the last step, where Unity gives a smoothed deltaTime.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        /// <summary>
        /// Follows the stepped game time here; Unity measures real time, which goes on regardless
        /// of frames.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
        public static float timeSinceLevelLoad { get { return time - levelStart; } }
        internal static void Reset() { time = 0; levelStart = 0; deltaTime = Engine.FrameTime; }
        internal static void Advance(float dt) { deltaTime = dt; time += dt; }
        internal static void LevelLoaded() { levelStart = time; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed value in this stub; Unity reads it from the graphics card.
        /// </summary>
        public static int graphicsShaderLevel { get { return 30; } }
        public static bool supportsRenderTextures { get { return true; } }
    }

    /// <summary>
    /// Reads <dataPath>/Resources: images (png, jpg) as Texture2D, materials (*.mat) in a plain text
    /// form, one "key: value" a line: "shader: NAME", a colour "_Color: r g b a", a float
    /// "_Shininess: f", a texture "_MainTex: resourcePath".
    /// </summary>
    public static class Resources
    {
        static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            string file = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir).OrderBy(x => x, StringComparer.Ordinal))
                if (Path.GetFileNameWithoutExtension(f) == file)
                {
                    Object o = LoadFile(f);
                    if (o != null && type.IsInstanceOfType(o)) return o;
                }
            return null;
        }

        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal)
                .Select(LoadFile).Where(o => o != null && type.IsInstanceOfType(o)).ToArray();
        }

        static Object LoadFile(string f)
        {
            string ext = Path.GetExtension(f).ToLowerInvariant();
            if (ext == ".png" || ext == ".jpg")
            {
                Texture2D t = new Texture2D(4, 4);
                t.LoadImage(File.ReadAllBytes(f));
                t.name = Path.GetFileNameWithoutExtension(f);
                return t;
            }
            if (ext != ".mat") return null;
            Material m = null;
            foreach (string line in File.ReadAllLines(f))
            {
                int i = line.IndexOf(':');
                if (i < 0) continue;
                string key = line.Substring(0, i).Trim(), val = line.Substring(i + 1).Trim();
                if (key == "shader") { m = new Material(Shader.Find(val)); continue; }
                string[] n = val.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                float dummy;
                if (n.Length == 4) m.SetColor(key, new Color(F(n[0]), F(n[1]), F(n[2]), F(n[3])));
                else if (n.Length == 1 && float.TryParse(n[0], NumberStyles.Float, CultureInfo.InvariantCulture, out dummy)) m.SetFloat(key, dummy);
                else m.SetTexture(key, Load(val, typeof(Texture)) as Texture);
            }
            if (m != null) m.name = Path.GetFileNameWithoutExtension(f);
            return m;
        }
        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
    }

    /// <summary>Downloads at once: local files (file:// or a path) and http(s) through .NET.</summary>
    public class WWW : IDisposable
    {
        readonly string url;
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        /// <summary>
        /// The constructor finishes the whole download before returning, so isDone and progress are
        /// final at once; in Unity the download runs in the background and isDone turns true later.
        /// </summary>
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }

        public WWW(string url)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    using (WebClient wc = new WebClient()) bytes = wc.DownloadData(url);
                else
                    bytes = File.ReadAllBytes(LocalPath);
            }
            catch (Exception e)
            {
                bytes = new byte[0];
                error = e.Message;
            }
        }

        string LocalPath
        {
            get
            {
                string p = url;
                if (p.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) p = p.Substring(7);
                return p;
            }
        }
        public string data { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public string text { get { return data; } }

        /// <summary>A blank placeholder symbol for an existing .unity3d file.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (error != null || !LocalPath.EndsWith(".unity3d", StringComparison.OrdinalIgnoreCase)) return null;
                return AssetBundle.Placeholder(Path.GetFileNameWithoutExtension(LocalPath));
            }
        }
        /// <summary>
        /// An empty body in this stub; Unity's Dispose stops and frees the download.
        /// </summary>
        public void Dispose() { }
    }

    public class AssetBundle : Object
    {
        public Object mainAsset { get; private set; }

        /// <summary>A symbol named after the file with one child box renderer, kept out of the scene.</summary>
        internal static AssetBundle Placeholder(string symbolName)
        {
            GameObject root = new GameObject(symbolName);
            GameObject box = new GameObject("box");
            box.transform.SetParentLocal(root.transform);
            box.AddComponent<MeshFilter>().sharedMesh = Mesh.Primitive(PrimitiveType.Cube);
            Material mat = new Material(Shader.Find("Diffuse"));
            mat.name = "placeholder-box";
            box.AddComponent<MeshRenderer>().sharedMaterial = mat;
            root.isAsset = box.isAsset = true;
            return new AssetBundle { mainAsset = root, name = symbolName };
        }
        /// <summary>
        /// The argument is ignored: the main asset is destroyed either way, whereas Unity with
        /// false keeps objects already loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { if (mainAsset) mainAsset.DestroyNow(); destroyed = true; }
    }
}
