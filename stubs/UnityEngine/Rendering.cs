// Stand-in for Unity's engine: cameras, canvases, renderers, colliders, ray casts and trigger
// contacts, particles, animators and audio. Nothing is drawn, simulated or heard: these keep their
// state, the camera and canvas do the placement maths, an Animator's state runs on the game clock.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only WorldSpace is named here, while Unity's enum also has ScreenSpaceOverlay (0) and
    /// ScreenSpaceCamera (1). A canvas left at the default 0, or set to any value but WorldSpace,
    /// is placed by Canvas.Place as a screen-covering canvas, and worldCamera and planeDistance
    /// take no part in that, whereas Unity sets a ScreenSpaceCamera canvas in front of its camera.
    /// </summary>
    public enum RenderMode
    {
        WorldSpace = 2,
    }

    [Flags]
    public enum DepthTextureMode
    {
        Depth = 1,
    }

    public sealed class Camera : Behaviour
    {
        private static readonly List<Camera> s_Cameras = new List<Camera>();

        public float orthographicSize { get; set; } = 5f;
        /// <summary>
        /// Cameras start orthographic in this stub, whereas a camera Unity creates starts in
        /// perspective, so WorldToViewportPoint, ViewportToWorldPoint and ScreenPointToRay take the
        /// orthographic branch until this is set false.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public RenderTexture targetTexture { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public float aspect { get { return (float)pixelWidth / Math.Max(1, pixelHeight); } }

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in s_Cameras)
                {
                    if (!c.m_Destroyed && c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        internal override void OnAddedToGameObject()
        {
            s_Cameras.Add(this);
        }

        internal override void OnRemoved() { s_Cameras.Remove(this); }

        // Camera space: x right, y up, z forward (depth).
        private float HalfHeight(float depthZ)
        {
            return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f) * depthZ;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformPoint(position);
            float h = HalfHeight(p.z);
            if (h == 0f) h = 1e-6f;
            return new Vector3(p.x / (2f * h * aspect) + 0.5f, p.y / (2f * h) + 0.5f, p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            var p = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
            return transform.TransformPoint(p);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            if (orthographic)
            {
                Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
                return new Ray(origin, transform.forward);
            }
            // A perspective ray here starts at the camera's own position, whereas Unity's
            // ScreenPointToRay starts it on the near clip plane; both run along the line through
            // the screen point.
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, 1f));
            return new Ray(transform.position, far - transform.position);
        }
    }

    public sealed class Canvas : Behaviour
    {
        private static readonly List<Canvas> s_Canvases = new List<Canvas>();

        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// Kept apart from sortingLayerName in this stub, whereas in Unity the two name the same
        /// layer and setting one changes the other.
        /// </summary>
        public int sortingLayerID { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        internal float m_ScaleFactor = 1f;

        public bool isRootCanvas
        {
            get
            {
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    if (t.GetComponent<Canvas>() != null) return false;
                }
                return true;
            }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }

        internal override void OnAddedToGameObject()
        {
            if (!(m_GameObject.m_Transform is RectTransform)) m_GameObject.AddComponent(typeof(RectTransform));
            s_Canvases.Add(this);
            Place();
        }

        internal override void OnRemoved() { s_Canvases.Remove(this); }

        // A screen-space root canvas covers the screen: sized to it (divided by the scale factor) and centred on it.
        internal static void UpdateRootCanvases()
        {
            foreach (Canvas c in s_Canvases.ToArray())
            {
                if (!c.m_Destroyed && !c.m_GameObject.m_IsAsset) c.Place();
            }
        }

        private void Place()
        {
            if (renderMode == RenderMode.WorldSpace || !isRootCanvas || m_GameObject.m_IsAsset) return;
            RectTransform rt = transform as RectTransform;
            if (rt == null) return;
            UI.CanvasScaler scaler = GetComponent<UI.CanvasScaler>();
            if (scaler != null) m_ScaleFactor = scaler.ComputeScaleFactor();
            float s = m_ScaleFactor <= 0f ? 1f : m_ScaleFactor;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
            rt.localScale = new Vector3(s, s, s);
            if (rt.parent == null) rt.anchoredPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
    }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_FlipX;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }
    }

    public sealed class TrailRenderer : Renderer
    {
        /// <summary>
        /// Does nothing in this stub; Unity's Clear removes all the points of the trail.
        /// </summary>
        public void Clear() { }
    }

    public sealed class TextMesh : Component
    {
        [SerializeField] private string m_Text = string.Empty;

        public string text { get { return m_Text; } set { m_Text = value; } }
    }

    public class Collider : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        [SerializeField] private bool m_IsTrigger;

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

        // The world box around the local bounds.
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Vector3 min = local.min, max = local.max;
                Bounds world = new Bounds(transform.TransformPoint(min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    world.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
                }
                return world;
            }
        }

        /// <summary>
        /// Tests the world-space axis-aligned box from bounds. A rotated box or a mesh collider is
        /// therefore hit anywhere inside that box, unlike Unity, which tests the collider's actual
        /// shape.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float distance;
            if (!m_Enabled || !m_GameObject.activeInHierarchy || !Physics.Intersect(bounds, ray, out distance) || distance > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(distance), distance = distance, collider = this };
            return true;
        }
    }

    public sealed class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
        internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
    }

    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override Bounds LocalBounds
        {
            get
            {
                if (sharedMesh == null || sharedMesh.vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                var b = new Bounds(sharedMesh.vertices[0], Vector3.zero);
                foreach (Vector3 v in sharedMesh.vertices) b.Encapsulate(v);
                return b;
            }
        }
    }

    /// <summary>
    /// 2D colliders are not Colliders here, so Physics.RunTriggers and RaycastAll never see them
    /// and no OnTriggerEnter2D or other 2D message is ever sent, unlike Unity's 2D physics.
    /// </summary>
    public class Collider2D : Behaviour
    {
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public Vector2 offset { get; set; }
    }

    public static class Physics
    {
        // The overlapping pairs (at least one a trigger) of the last physics step, keyed by the two
        // instance ids, lower first.
        private static Dictionary<long, Collider[]> s_Contacts = new Dictionary<long, Collider[]>();

        // After each physics step, as Unity does for trigger colliders: OnTriggerEnter to both sides
        // of a new overlap, OnTriggerStay while it lasts and OnTriggerExit when they part. A collider
        // destroyed or made inactive leaves without an exit. (Unity also asks a rigidbody of one side;
        // bodies are not modelled.)
        internal static void RunTriggers()
        {
            var live = new List<Collider>();
            foreach (Object o in PlayerLoop.LiveObjects(typeof(Collider), false))
            {
                if (((Collider)o).m_Enabled) live.Add((Collider)o);
            }
            var now = new Dictionary<long, Collider[]>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(a.bounds, b.bounds))
                    {
                        if (a.GetInstanceID() > b.GetInstanceID()) { Collider t = a; a = b; b = t; }
                        now[((long)a.GetInstanceID() << 32) ^ (uint)b.GetInstanceID()] = new[] { a, b };
                    }
                }
            }
            foreach (KeyValuePair<long, Collider[]> pair in now)
            {
                string message = s_Contacts.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter";
                SendTrigger(pair.Value[0], message, pair.Value[1]);
                SendTrigger(pair.Value[1], message, pair.Value[0]);
            }
            foreach (KeyValuePair<long, Collider[]> pair in s_Contacts)
            {
                if (!now.ContainsKey(pair.Key) && live.Contains(pair.Value[0]) && live.Contains(pair.Value[1]))
                {
                    SendTrigger(pair.Value[0], "OnTriggerExit", pair.Value[1]);
                    SendTrigger(pair.Value[1], "OnTriggerExit", pair.Value[0]);
                }
            }
            s_Contacts = now;
        }

        /// <summary>
        /// Compares axis-aligned world boxes, so rotated boxes and mesh colliders start to overlap
        /// sooner than their shapes would in Unity. Boxes that only touch at a face count as
        /// overlapping.
        /// </summary>
        private static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
        }

        private static void SendTrigger(Collider to, string message, Collider other)
        {
            foreach (Component c in to.gameObject.m_Components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.m_Awoken && !b.m_Destroyed) Messages.Send(b, message, other);
            }
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            foreach (Object o in PlayerLoop.LiveObjects(typeof(Collider), false))
            {
                RaycastHit hit;
                if (((Collider)o).Raycast(ray, out hit, maxDistance)) hits.Add(hit);
            }
            return hits.ToArray();
        }

        // Slab test of a ray against a box; distance to the entry point (0 if it starts inside).
        internal static bool Intersect(Bounds b, Ray ray, out float distance)
        {
            float tmin = 0f, tmax = float.MaxValue;
            Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) { distance = 0f; return false; }
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) { distance = 0f; return false; }
            }
            // A ray whose origin lies inside the box hits at distance 0 here, whereas Unity's ray
            // casts report no hit for a collider the origin lies inside.
            distance = tmin;
            return true;
        }
    }

    public sealed class ParticleSystem : Component
    {
        private bool m_Playing = true;

        public void Play() { Play(true); }
        public void Play(bool withChildren) { SetPlaying(true, withChildren); }
        public void Stop(bool withChildren) { SetPlaying(false, withChildren); }

        private void SetPlaying(bool playing, bool withChildren)
        {
            m_Playing = playing;
            if (!withChildren) return;
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.m_Playing = playing;
        }
    }

    // An animator controller: its states (the first is the one entered), each playing a clip, and the
    // transitions from any state, taken when all their conditions hold (the triggers among them are
    // used up).
    public class RuntimeAnimatorController : Object
    {
        public AnimatorControllerState[] states = new AnimatorControllerState[0];
        public AnimatorControllerTransition[] transitions = new AnimatorControllerTransition[0];
    }

    [Serializable]
    public class AnimatorControllerState
    {
        public string name;
        public AnimationClip motion;
    }

    [Serializable]
    public class AnimatorControllerTransition
    {
        public string destination;
        public AnimatorCondition[] conditions = new AnimatorCondition[0];
    }

    [Serializable]
    public class AnimatorCondition
    {
        public string parameter;
        public AnimatorConditionMode mode;
        public float threshold;
    }

    public enum AnimatorConditionMode
    {
        If,
        IfNot,
        Greater,
        Less,
        Equals,
        NotEqual,
    }

    // A clip's length and the events it calls on the animated object as its time passes them.
    public sealed class AnimationClip : Object
    {
        public float length;
        public bool isLooping;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    // A call to the method functionName of the animated object's scripts, with the parameter of the
    // method's type.
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
        public float floatParameter;
        public string stringParameter;
    }

    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal float m_Time;
        internal float m_Length;
        internal float m_Speed;

        public bool IsName(string name) { return Animator.StringToHash(name) == m_Hash; }
    }

    // Plays named states on the game clock and keeps its parameters. Without a controller each state
    // is taken to last one second; with one, the controller's transitions are taken and the clips'
    // events called.
    public sealed class Animator : Behaviour
    {
        private const float StateLength = 1f;
        private readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
        // The state it is in before it plays one, as a controller's first state (a prefab names no
        // controller).
        [SerializeField] private string m_DefaultState;
        private int m_State;
        private float m_StateTime;
        private bool m_Ticking;
        private AnimationClip m_Clip;

        public float speed { get; set; } = 1f;

        // Serialized, so that a copy made by Instantiate keeps its controller.
        [SerializeField] private RuntimeAnimatorController m_Controller;

        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }

        internal override void OnAddedToGameObject()
        {
            if (m_Ticking || m_GameObject.m_IsAsset) return;
            m_Ticking = true;
            PlayerLoop.s_FrameTicks.Add(Tick);
        }

        internal override void OnRemoved()
        {
            PlayerLoop.s_FrameTicks.Remove(Tick);
            m_Ticking = false;
        }

        private void Tick()
        {
            if (isActiveAndEnabled) Update(Time.deltaTime);
        }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        public void Update(float deltaTime)
        {
            if (runtimeAnimatorController != null)
            {
                if (m_Clip == null && runtimeAnimatorController.states.Length > 0) Play(runtimeAnimatorController.states[0].name);
                TakeTransition();
            }
            float from = m_StateTime;
            m_StateTime += deltaTime * speed;
            if (m_Clip != null) FireEvents(m_Clip, from, m_StateTime);
        }

        private void TakeTransition()
        {
            foreach (AnimatorControllerTransition t in runtimeAnimatorController.transitions)
            {
                if (!Array.TrueForAll(t.conditions, Holds)) continue;
                foreach (AnimatorCondition c in t.conditions)
                {
                    if (Get(StringToHash(c.parameter), (object)null) is bool) m_Parameters[StringToHash(c.parameter)] = false;
                }
                Play(t.destination);
                return;
            }
        }

        private bool Holds(AnimatorCondition c)
        {
            object v = Get(StringToHash(c.parameter), (object)null);
            float n = v is int ? (int)v : v is float ? (float)v : 0f;
            switch (c.mode)
            {
                case AnimatorConditionMode.If: return v is bool && (bool)v;
                case AnimatorConditionMode.IfNot: return !(v is bool && (bool)v);
                case AnimatorConditionMode.Greater: return n > c.threshold;
                case AnimatorConditionMode.Less: return n < c.threshold;
                case AnimatorConditionMode.Equals: return n == c.threshold;
                default: return n != c.threshold;
            }
        }

        // Calls the events of the clip whose time lies in [from, to), going round a looping clip.
        private void FireEvents(AnimationClip clip, float from, float to)
        {
            float offset = 0f;
            if (clip.isLooping && clip.length > 0f)
            {
                offset = (float)Math.Floor(from / clip.length) * clip.length;
            }
            while (true)
            {
                foreach (AnimationEvent e in clip.events)
                {
                    float t = e.time + offset;
                    if (t >= from && t < to && clip == m_Clip) Fire(e);
                }
                offset += clip.length;
                if (!clip.isLooping || clip.length <= 0f || offset >= to) return;
            }
        }

        private void Fire(AnimationEvent e)
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            foreach (Component c in m_GameObject.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                foreach (System.Reflection.MethodInfo m in c.GetType().GetMethods(flags))
                {
                    System.Reflection.ParameterInfo[] ps = m.GetParameters();
                    if (m.Name != e.functionName || ps.Length > 1) continue;
                    Type p = ps.Length == 0 ? null : ps[0].ParameterType;
                    // A parameter of any other type, such as an Object, gets null. Unity would
                    // pass the event's objectReferenceParameter, which this AnimationEvent does
                    // not carry.
                    object arg = p == null ? null : p.IsEnum ? Enum.ToObject(p, e.intParameter) : p == typeof(int) ? e.intParameter
                        : p == typeof(float) ? e.floatParameter : p == typeof(string) ? e.stringParameter : p == typeof(AnimationEvent) ? (object)e : null;
                    Messages.Invoke(c, m, p == null ? null : new[] { arg });
                    break;
                }
            }
        }

        public void Play(string stateName) { Play(StringToHash(stateName), -1, 0f); }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            m_State = stateNameHash;
            m_Clip = null;
            if (runtimeAnimatorController != null)
            {
                AnimatorControllerState state = Array.Find(runtimeAnimatorController.states, st => StringToHash(st.name) == stateNameHash);
                if (state != null) m_Clip = state.motion;
            }
            m_StateTime = float.IsInfinity(normalizedTime) ? 0f : normalizedTime * Length;
        }

        private float Length { get { return m_Clip != null ? m_Clip.length : StateLength; } }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            int state = m_State == 0 && !string.IsNullOrEmpty(m_DefaultState) ? StringToHash(m_DefaultState) : m_State;
            return new AnimatorStateInfo { m_Hash = state, m_Time = m_StateTime, m_Length = Length, m_Speed = speed };
        }

        // States change at once (no transitions without an animator controller).
        public bool IsInTransition(int layerIndex) { return false; }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

        public void SetTrigger(string name) { m_Parameters[StringToHash(name)] = true; }
        public void SetInteger(string name, int value) { m_Parameters[StringToHash(name)] = value; }

        private T Get<T>(int id, T fallback)
        {
            object v;
            return m_Parameters.TryGetValue(id, out v) && v is T ? (T)v : fallback;
        }
    }

    public sealed class GUITexture : Behaviour
    {
        public Texture texture { get; set; }
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset { get; set; }
    }

    // Sounds are not heard: a clip "plays" for its length on the game clock.
    public sealed class AudioSource : Behaviour
    {
        private float m_PlayEnd = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        public bool isPlaying { get { return m_PlayEnd >= 0f && (loop || Time.time < m_PlayEnd); } }

        public void Play() { m_PlayEnd = Time.time + (clip != null ? clip.length : 0f); }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { }
        public void Stop() { m_PlayEnd = -1f; }
        /// <summary>
        /// Pause forgets the play position, so UnPause starts the clip over from the current time
        /// for its full length. Unity's UnPause resumes from where the clip was paused.
        /// </summary>
        public void Pause() { m_PlayEnd = -1f; }
        public void UnPause() { Play(); }
    }
}
