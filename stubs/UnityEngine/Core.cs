// Plain stand-in for the Unity engine, written for this project: objects, components, the
// player loop and the host's side (levels, frames, input, prefabs, played sounds).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int next_id;
        internal readonly int id = ++next_id;
        internal bool dead;
        string own_name;
        public virtual string name { get => own_name; set => own_name = value; }
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.dead;
        public static bool operator ==(Object a, Object b) => (!a || !b) ? !a && !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && !this;
        public override int GetHashCode() => id;
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Host.clone(original, position, rotation);
        public static Object Instantiate(Object original)
        {
            var t = original is GameObject g ? g.transform : ((Component)original).transform;
            return Host.clone(original, t.position, t.rotation);
        }
        public static void Destroy(Object o) { if (o) Host.doomed.Add(o); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool self_active = true, prefab;
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws for a tag not defined in the
        /// project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }
        public GameObject gameObject => this;
        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            comps.Add(transform);
            Host.scene.Add(this);
        }
        public bool activeSelf => self_active;
        public bool activeInHierarchy => self_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Unlike Unity, deactivating sends no OnDisable and activating sends no OnEnable;
        /// activating only runs Awake on behaviours that have not had it.
        /// </summary>
        public void SetActive(bool value)
        {
            self_active = value;
            if (value) Host.awake_tree(this);
        }
        public T GetComponent<T>() where T : Component => (T)comps.FirstOrDefault(c => c is T && c);
        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            c.gameObject = this;
            comps.Add(c);
            // Unity runs Awake inside AddComponent on an active object; here it waits while a
            // level or a clone is being built, and OnEnable is never sent.
            if (c is MonoBehaviour && activeInHierarchy) Host.awake_tree(this);
            return c;
        }
        public T GetComponentInChildren<T>() where T : Component => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            var found = new List<T>();
            Host.walk(this, includeInactive, g => found.AddRange(g.comps.OfType<T>().Where(c => c)));
            return found.ToArray();
        }
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Collider collider => GetComponent<Collider>();
        public Renderer renderer => GetComponent<Renderer>();
        public AudioSource audio => GetComponent<AudioSource>();
        public Camera camera => GetComponent<Camera>();
        static IEnumerable<GameObject> live => Host.scene.Where(g => g && g.activeInHierarchy);
        public static GameObject Find(string name) => live.FirstOrDefault(g => g.name == name);
        public static GameObject FindWithTag(string tag) => live.FirstOrDefault(g => g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => live.Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component => gameObject.GetComponentsInChildren<T>(includeInactive);
        public Rigidbody rigidbody => gameObject.rigidbody;
        public Collider collider => gameObject.collider;
        public Renderer renderer => gameObject.renderer;
        public AudioSource audio => gameObject.audio;
        public Camera camera => gameObject.camera;
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: switching it sends neither OnEnable nor OnDisable, which Unity would
        /// send.
        /// </summary>
        public bool enabled = true;
    }

    public class Coroutine { }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy) return null; // as Unity, which starts none on an inactive object
            var r = new Host.Routine { owner = this, body = routine };
            if (Host.step(r)) Host.routines.Add(r);
            return new Coroutine();
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform up_link;
        readonly List<Transform> kids = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => up_link;
            set
            {
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                attach_to(value);
                position = p;
                rotation = r;
                localScale = value == null ? s : new Vector3(div(s.x, value.lossyScale.x), div(s.y, value.lossyScale.y), div(s.z, value.lossyScale.z));
            }
        }
        internal void attach_to(Transform value)
        {
            up_link?.kids.Remove(this);
            up_link = value;
            value?.kids.Add(this);
        }
        static float div(float a, float b) => b == 0f ? 0f : a / b;
        public Vector3 position
        {
            get => up_link == null ? localPosition : up_link.TransformPoint(localPosition);
            set => localPosition = up_link == null ? value : up_link.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => up_link == null ? localRotation : up_link.rotation * localRotation;
            set => localRotation = up_link == null ? value : Quaternion.Inverse(up_link.rotation) * value;
        }
        public Vector3 lossyScale => up_link == null ? localScale : Vector3.Scale(up_link.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 TransformPoint(Vector3 p)
        {
            p = localPosition + localRotation * Vector3.Scale(localScale, p);
            return up_link == null ? p : up_link.TransformPoint(p);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (up_link != null) p = up_link.InverseTransformPoint(p);
            p = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(div(p.x, localScale.x), div(p.y, localScale.y), div(p.z, localScale.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Vector3 target) => rotation = Quaternion.LookRotation(target - position);
        public void LookAt(Transform target) => LookAt(target.position);
        /// <summary>
        /// Matches only a direct child's name; Unity also takes a slash-separated path to deeper
        /// children.
        /// </summary>
        public Transform Find(string name) => kids.FirstOrDefault(k => k.name == name);
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        public IEnumerator GetEnumerator() => kids.ToList().GetEnumerator();
    }

    public static class Time
    {
        /// <summary>
        /// Set by Host.run_frame: each frame adds exactly 1/60 s whatever the real time, where
        /// Unity measures elapsed time.
        /// </summary>
        public static float time, deltaTime = 1f / 60f;
        public static int frameCount;
    }

    public static class Application
    {
        internal static int wanted = -1;
        public static int loadedLevel { get; internal set; }
        public static bool isEditor => false;
        public static void LoadLevel(int index) => wanted = index;
    }

    public static class Screen
    {
        public static int width => 800;
        public static int height => 600;
        public static bool showCursor = true;
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static bool key;
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Returns the raw value the host set, with no smoothing; Unity's GetAxis eases keyboard
        /// input toward its target.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;
        public static bool GetButton(string name) => GetAxis(name) != 0f;
        public static bool anyKeyDown => key;
        /// <summary>
        /// Axes stay zero until the host sets them again; Unity resets them for one frame only.
        /// </summary>
        public static void ResetInputAxes() => axes.Clear();
    }

    public static class PlayerPrefs
    {
        internal static string file = "prefs.txt";
        static Dictionary<string, string> keys;
        /// <summary>
        /// Kept as tab-separated lines of a text file and read once, on first use; Unity uses the
        /// platform's own store.
        /// </summary>
        static Dictionary<string, string> all => keys ??= System.IO.File.Exists(file)
            ? System.IO.File.ReadAllLines(file).Select(l => l.Split('\t', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();
        public static bool HasKey(string key) => all.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => all.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) => all[key] = value;
        public static void DeleteKey(string key) => all.Remove(key);
        public static void Save() => System.IO.File.WriteAllLines(file, all.Select(p => p.Key + "\t" + p.Value));
    }

    /// The host's part: what Unity itself does around the scripts. Only the host calls these.
    public static class Host
    {
        internal class Routine { public MonoBehaviour owner; public IEnumerator body; public float until; public int frame; }
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static int building;
        static int fixed_steps;
        public static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
        public static readonly List<string> played = new List<string>();
        public static string prefs_file { set => PlayerPrefs.file = value; }
        public static void set_axis(string name, float value) => Input.axes[name] = value;
        public static void set_mouse(float x, float y) => Input.mousePosition = new Vector3(x, y, 0f);
        public static void press_key() => Input.key = true;
        public static GameObject[] roots() => scene.Where(g => g.activeInHierarchy && g.transform.parent == null).ToArray();

        /// Keeps a GameObject and its children out of the scene, as a prefab that Instantiate copies.
        public static void make_prefab(GameObject go) => walk(go, true, g => { g.prefab = true; scene.Remove(g); });

        public static void load_level(int index)
        {
            if (!levels.TryGetValue(index, out Action build))
            {
                Console.WriteLine("Level " + index + " does not exist");
                return;
            }
            // Objects of the old level get OnDisable but no OnDestroy, which Unity would also
            // send.
            send_all("OnDisable", null);
            foreach (GameObject g in scene) { g.dead = true; g.comps.ForEach(c => c.dead = true); }
            scene.Clear();
            doomed.Clear();
            routines.Clear();
            Physics.forget();
            Application.loadedLevel = index;
            building++;
            build();
            building--;
            foreach (GameObject g in scene.ToList()) awake_tree(g);
        }

        public static void run_frame()
        {
            Time.frameCount++;
            Time.time = Time.frameCount / 60f;
            foreach (MonoBehaviour b in behaviours(true))
                if (b.awoken && !b.started) { b.started = true; call(b, "Start"); }
            Time.deltaTime = 0.02f;
            for (; fixed_steps < Time.frameCount * 5 / 6; fixed_steps++)
            {
                send_all("FixedUpdate", b => b.started);
                Physics.step(0.02f);
            }
            Time.deltaTime = 1f / 60f;
            send_all("Update", b => b.started);
            foreach (Routine r in routines.ToList())
                if (!r.owner) routines.Remove(r);
                else if (r.frame < Time.frameCount && Time.time >= r.until && !step(r)) routines.Remove(r);
            send_all("LateUpdate", b => b.started);
            // OnGUI runs once a frame here; Unity calls it once for each GUI event, at least
            // layout and repaint.
            send_all("OnGUI", b => b.started);
            // Removed objects get no OnDisable or OnDestroy here, unlike Unity.
            foreach (Object o in doomed.ToList()) kill(o);
            doomed.Clear();
            Input.key = false;
            if (Application.wanted >= 0)
            {
                int index = Application.wanted;
                Application.wanted = -1;
                load_level(index);
            }
        }

        internal static bool step(Routine r)
        {
            r.frame = Time.frameCount;
            if (!r.body.MoveNext()) return false;
            // Anything yielded other than WaitForSeconds, a nested coroutine included, resumes the
            // routine on the next frame; Unity waits for a nested coroutine to finish.
            r.until = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
            return true;
        }

        static void kill(Object o)
        {
            if (o is GameObject go)
            {
                go.transform.attach_to(null);
                walk(go, true, g => { g.dead = true; g.comps.ForEach(c => c.dead = true); scene.Remove(g); });
            }
            else if (o is Component c && !(o is Transform))
            {
                c.dead = true;
                c.gameObject.comps.Remove(c);
            }
        }

        internal static void walk(GameObject go, bool inactive, Action<GameObject> act)
        {
            if (!inactive && !go.activeInHierarchy) return;
            act(go);
            foreach (Transform t in go.transform) walk(t.gameObject, inactive, act);
        }

        static IEnumerable<MonoBehaviour> behaviours(bool enabled_only) =>
            scene.ToList().Where(g => g && g.activeInHierarchy)
                .SelectMany(g => g.comps.OfType<MonoBehaviour>().ToList())
                .Where(b => b && (b.enabled || !enabled_only) && b.gameObject.activeInHierarchy);

        static void send_all(string message, Func<MonoBehaviour, bool> when)
        {
            foreach (MonoBehaviour b in behaviours(true))
                if (when == null || when(b)) call(b, message);
        }

        /// Sends a message to every MonoBehaviour of an object, enabled or not (collisions and triggers).
        internal static void send(GameObject go, string message, object arg)
        {
            if (!go || !go.activeInHierarchy) return;
            foreach (MonoBehaviour b in go.comps.OfType<MonoBehaviour>().ToList())
                if (b.awoken) call(b, message, arg);
        }

        internal static void awake_tree(GameObject go)
        {
            if (building > 0 || go.prefab) return;
            walk(go, false, g =>
            {
                foreach (MonoBehaviour b in g.comps.OfType<MonoBehaviour>().ToList())
                    if (!b.awoken) { b.awoken = true; call(b, "Awake"); }
            });
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        static void call(MonoBehaviour b, string message, params object[] args)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message);
                methods[(type, message)] = m;
            }
            if (m == null || b.dead) return;
            try { m.Invoke(b, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
        }

        internal static Object clone(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            building++;
            GameObject copy = copy_tree(source, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) copy_fields(c, (Component)pair.Value, map);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            building--;
            awake_tree(copy);
            return map[original];
        }

        static GameObject copy_tree(GameObject source, Dictionary<Object, Object> map)
        {
            // The copy keeps the source's name; Unity names an instantiated root with a "(Clone)"
            // suffix.
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, self_active = source.self_active };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.comps)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = copy;
                copy.comps.Add(n);
                map[c] = n;
            }
            foreach (Transform t in source.transform) copy_tree(t.gameObject, map).transform.attach_to(copy.transform);
            return copy;
        }

        static void copy_fields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                // Script fields are copied only when public and not marked NonSerialized; Unity
                // also copies private fields marked SerializeField.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((engine || f.IsPublic) && !f.IsNotSerialized) f.SetValue(to, remap(f.GetValue(from), map));
            }
        }

        /// <summary>
        /// Only Object references and arrays of them are remapped to the copies; a List field stays
        /// shared by reference with the original, while Unity deep-copies it.
        /// </summary>
        static object remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
            if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(remap(copy.GetValue(i), map), i);
                return copy;
            }
            return v;
        }
    }
}
