// Plain stand-in for the Unity engine, written for this project: cameras, sound, rendering and
// animation parts. Nothing is drawn or heard; sounds played are noted for the host.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public static Camera main => allCameras.FirstOrDefault(c => c.tag == "MainCamera");
        public static Camera[] allCameras => Host.scene.Where(g => g && g.activeInHierarchy && g.camera && g.camera.enabled).Select(g => g.camera).ToArray();
        /// <summary>
        /// Treats every camera as orthographic, using orthographicSize and the screen aspect,
        /// unlike Unity, which projects with perspective for perspective cameras.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float x = (p.x / Screen.width * 2f - 1f) * orthographicSize * Screen.width / Screen.height;
            float y = (p.y / Screen.height * 2f - 1f) * orthographicSize;
            return transform.position + transform.rotation * new Vector3(x, y, p.z);
        }
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), transform.forward);
    }

    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        float until;
        bool playing;
        public AudioClip clip;
        public bool loop;
        public float pitch = 1f;
        public bool isPlaying => playing && (loop || Time.time < until);
        public void Play()
        {
            if (!clip) return;
            Host.played.Add(clip.name);
            playing = true;
            until = Time.time + clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f);
        }
        public void Pause() => playing = false;
        public void PlayOneShot(AudioClip clip) { if (clip) Host.played.Add(clip.name); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { if (clip) Host.played.Add(clip.name); }
    }

    public class Light : Behaviour { public float intensity = 1f; }
    public class TextMesh : Component { public string text = ""; }
    /// <summary>
    /// Returns a new shader for any name, where Unity returns null for a shader it cannot find.
    /// </summary>
    public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }
    public class Mesh : Object { }
    public class Texture : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { color = source.color; shader = source.shader; name = source.name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [System.NonSerialized] Material own;
        public Material sharedMaterial;
        /// The renderer's own copy of its shared material, made on first use.
        public Material material
        {
            get
            {
                if (sharedMaterial != own && sharedMaterial) own = sharedMaterial = new Material(sharedMaterial);
                return sharedMaterial;
            }
            set => sharedMaterial = own = value;
        }
        /// <summary>
        /// Built from position and lossy scale, not from the mesh as Unity's world-space bounds
        /// are.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }
    public class MeshRenderer : Renderer { }

    public class Texture2D : Texture
    {
        Color[] pixels;
        int width;
        public Texture2D(int width, int height) { this.width = width; pixels = new Color[width * height]; }
        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        public void Apply() { }
    }

    public class GUIStyleState { public Texture2D background; }
    public class GUIStyle { public GUIStyleState normal = new GUIStyleState(); }

    public static class GUI
    {
        public static int depth;
        public static void Label(Rect position, Texture image, GUIStyle style) { }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        string state;
        public void Play(string stateName, int layer = -1) => state = stateName;
        /// <summary>
        /// Always false here, while Unity reports true during a blend between states.
        /// </summary>
        public bool IsInTransition(int layerIndex) => false;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state };
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool Play() => isPlaying = true;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool enableEmission = true;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}
