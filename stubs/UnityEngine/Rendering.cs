// Stand-in for the Unity engine's renderer parts (sprites, textures, renderers, materials, Animator, ParticleSystem, TextAsset, AndroidJavaClass): state only, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    // Real pixels, row 0 at the bottom; a new texture is clear (0,0,0,0). Reads outside the texture clamp to the edge.
    public class Texture2D : Texture
    {
        Color[] pixels = new Color[0];
        int w, h;

        public Texture2D() { }
        public Texture2D(int width, int height) { w = Math.Max(0, width); h = Math.Max(0, height); pixels = new Color[w * h]; }

        public override int width { get { return w; } set { } }
        public override int height { get { return h; } set { } }

        public Color GetPixel(int x, int y)
        {
            if (w == 0 || h == 0) return Color.clear;
            return pixels[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)];
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            pixels[y * w + x] = color;
        }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < pixels.Length) throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data provided");
            Array.Copy(colors, pixels, pixels.Length);
        }
        // The pixels would go to the graphics card here; nothing to do headless.
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    public static class Graphics
    {
        /// <summary>
        /// Copies nothing, unlike Unity, which draws the source into the destination, through the
        /// material when one is given.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    // Sprite.Create's pivot is given as a share of the rect (0.5,0.5 is the middle); the sprite's pivot property is in pixels.
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            var s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
            return s;
        }

        // Local bounds in world units: the rect's size over pixelsPerUnit, centred relative to the pivot.
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }

    public class Shader : Object
    {
        public Shader() { }
        /// <summary>
        /// Gives a new shader for any name, unlike Unity, which returns null when no shader of that
        /// name is found.
        /// </summary>
        public static Shader Find(string name) { var s = new Shader(); s.name = name; return s; }
    }

    // Holds the values a shader would get, by property name.
    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector3> vectors = new Dictionary<string, Vector3>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.vectors) vectors[p.Key] = p.Value;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out var v) ? v : 0f; }
        public void SetInt(string name, int value) { floats[name] = value; }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetVector(string name, Vector3 value) { vectors[name] = value; }
        public Vector3 GetVector(string name) { return vectors.TryGetValue(name, out var v) ? v : Vector3.zero; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out var v) ? v : Color.white; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out var v) ? v : null; }
        /// <summary>
        /// True only for names already set on this material. Unity instead asks the shader whether
        /// it declares the property.
        /// </summary>
        public bool HasProperty(string name) { return floats.ContainsKey(name) || vectors.ContainsKey(name) || colors.ContainsKey(name) || textures.ContainsKey(name); }
    }

    public class Renderer : Behaviour
    {
        public Material sharedMaterial;
        public Material material
        {
            get { if (sharedMaterial != null && !ownMaterial) { sharedMaterial = new Material(sharedMaterial); ownMaterial = true; } return sharedMaterial; }
            set { sharedMaterial = value; ownMaterial = false; }
        }
        bool ownMaterial;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public int sortingLayerID;
        /// <summary>
        /// True whenever the renderer is enabled and its object active. In Unity, isVisible means
        /// some camera sees the renderer.
        /// </summary>
        public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;

        // World bounds: a zero-size box at the transform's position unless the renderer knows better.
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;
        public Vector2 size;

        // The sprite's bounds scaled and moved by the transform (rotation ignored, as for an upright sprite).
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                Bounds b = sprite.bounds;
                Vector3 s = transform.lossyScale;
                Vector3 c = b.center;
                if (flipX) c.x = -c.x;
                if (flipY) c.y = -c.y;
                Vector3 center = transform.position + transform.rotation * Vector3.Scale(c, s);
                Vector3 size = Vector3.Scale(b.size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(center, size);
            }
        }
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite;
        public float alphaCutoff = 0.2f;
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
        public float characterSize = 1f;
    }

    // Holds its points; starts with two points, (0,0,0) and (0,0,1).
    public class LineRenderer : Renderer
    {
        Vector3[] points = { Vector3.zero, Vector3.forward };
        public bool useWorldSpace = true;
        public float startWidth = 1f;
        public float endWidth = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;

        public int positionCount
        {
            get { return points.Length; }
            set { int n = Math.Max(0, value); var p = new Vector3[n]; Array.Copy(points, p, Math.Min(n, points.Length)); points = p; }
        }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            points[index] = position;
        }
        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= points.Length) { Debug.LogError("LineRenderer.GetPosition index out of bounds!"); return Vector3.zero; }
            return points[index];
        }
        public void SetPositions(Vector3[] positions) { Array.Copy(positions, points, Math.Min(positions.Length, points.Length)); }
        public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, points.Length); Array.Copy(points, positions, n); return n; }
    }

    // Records where its object has been: after each frame's updates, while enabled and emitting, it adds the
    // position when it is minVertexDistance from the last point, and drops points older than `time` seconds.
    // A MonoBehaviour so the frame loop gives it that per-frame hook (it is no Renderer here).
    public class TrailRenderer : MonoBehaviour
    {
        readonly List<Vector3> points = new List<Vector3>();
        readonly List<float> stamps = new List<float>();
        public float time = 5f;
        public float minVertexDistance = 0.1f;
        public bool emitting = true;
        public bool autodestruct;
        public float startWidth = 1f;
        public float endWidth = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public Material sharedMaterial;
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        public int sortingOrder;
        public string sortingLayerName = "Default";

        public int positionCount => points.Count;
        public Vector3 GetPosition(int index) { return points[index]; }
        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, points.Count);
            points.CopyTo(0, positions, 0, n);
            return n;
        }
        public void Clear() { points.Clear(); stamps.Clear(); }
        public void AddPosition(Vector3 position) { points.Add(position); stamps.Add(Time.time); }

        void LateUpdate()
        {
            while (stamps.Count > 0 && Time.time - stamps[0] > time) { stamps.RemoveAt(0); points.RemoveAt(0); }
            if (!emitting) return;
            Vector3 p = transform.position;
            if (points.Count == 0 || Vector3.Distance(points[points.Count - 1], p) >= minVertexDistance) AddPosition(p);
        }
    }

    // Play records the state; speed and Rebind are state only (no clips run, so no animation events fire).
    public class Animator : Behaviour
    {
        public float speed = 1f;
        public bool applyRootMotion;
        // Stand-in only: the last state named to Play, its layer and start time; Rebind clears them.
        public string currentStateName { get; private set; } = "";
        public int currentLayer { get; private set; }
        public float currentNormalizedTime { get; private set; }
        public int rebindCount { get; private set; }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            currentStateName = stateName ?? "";
            currentLayer = layer;
            currentNormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }
        public void Rebind() { currentStateName = ""; currentNormalizedTime = 0f; rebindCount++; }
    }

    // No particles move; Emit counts what was emitted and the emission module holds its rate.
    public class ParticleSystem : Component
    {
        bool playing = true;
        float rate = 10f;
        bool emissionEnabled = true;

        public bool isPlaying => playing;
        public bool isStopped => !playing;
        public bool isEmitting => playing && emissionEnabled;
        // Stand-in only: how many particles Emit was asked for in total.
        public int emittedCount { get; private set; }

        public void Play() { playing = true; }
        /// <summary>
        /// The withChildren flag is ignored here and on Stop below, unlike Unity, which then plays
        /// or stops the child systems too.
        /// </summary>
        public void Play(bool withChildren) { playing = true; }
        public void Stop() { playing = false; }
        public void Stop(bool withChildren) { playing = false; }
        /// <summary>
        /// Pause makes isStopped true here, unlike Unity, where a paused system is neither playing
        /// nor stopped.
        /// </summary>
        public void Pause() { playing = false; }
        public void Emit(int count) { if (count > 0) emittedCount += count; }

        public EmissionModule emission => new EmissionModule(this);

        // Like the engine's, a small struct whose setters write through to its system.
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return system.rate; } set { system.rate = value.constant; } }
            public float rateOverTimeMultiplier { get { return system.rate; } set { system.rate = value; } }
        }

        // A constant rate here (the engine's may also be a curve).
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; } = "";
        /// <summary>
        /// Gives the text encoded as UTF-8, unlike Unity, where bytes returns the asset file's raw
        /// contents, which need not be text.
        /// </summary>
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
        public TextAsset() { }
        public TextAsset(string text) { this.text = text ?? ""; }
        public override string ToString() { return text; }
    }

    // Answers only what the scripts ask of Android: SystemClock.elapsedRealtime, this machine's milliseconds since boot.
    public class AndroidJavaClass : IDisposable
    {
        readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (className == "android.os.SystemClock" && methodName == "elapsedRealtime")
                return (T)Convert.ChangeType(MillisecondsSinceBoot(), typeof(T), CultureInfo.InvariantCulture);
            throw new NotSupportedException("AndroidJavaClass stand-in: " + className + "." + methodName);
        }

        static long MillisecondsSinceBoot()
        {
            try
            {
                string first = File.ReadAllText("/proc/uptime").Split(' ')[0];
                return (long)(double.Parse(first, CultureInfo.InvariantCulture) * 1000.0);
            }
            catch (Exception) { return Environment.TickCount64; }
        }

        public void Dispose() { }
    }
}
