// Stand-in for the Unity engine's built-in components: renderers, Camera, Animator, AudioSource,
// colliders, Canvas and CanvasGroup, ParticleSystem. They hold their state; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each component's settings in memory and derives a few answers from them and from Time,
    /// Screen and the transform. Bounds come from position and lossyScale, camera points come from
    /// an orthographic view, and playing state comes from the game time at which play was started.
    /// Nothing is drawn, played or simulated.
    /// </summary>
    public class Renderer : Behaviour
    {
        [NonSerialized] private Material m_material;
        private Material m_sharedMaterial;

        public Material material
        {
            get
            {
                if (m_material == null)
                    m_material = m_sharedMaterial == null ? new Material() : new Material(m_sharedMaterial);
                return m_material;
            }
            set { m_material = value; }
        }

        public Material sharedMaterial
        {
            get { return m_material ?? m_sharedMaterial; }
            set { m_sharedMaterial = value; m_material = null; }
        }

        public Material[] materials
        {
            // Gives an array of only one material, and the setter keeps only the first element,
            // whereas Unity's renderer holds one material per submesh.
            get { return new[] { material }; }
            set { material = value.FirstOrDefault(); }
        }

        public Material[] sharedMaterials
        {
            get { return new[] { sharedMaterial }; }
            set { sharedMaterial = value.FirstOrDefault(); }
        }

        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        /// <summary>
        /// True while the renderer is enabled and its object active; Unity reports true only when
        /// some camera sees the renderer.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

        public Bounds bounds
        {
            // An axis-aligned box at the transform's position, sized by LocalSize times
            // lossyScale, so rotation and a sprite's pivot are ignored, unlike Unity's bounds.
            get { return new Bounds(transform.position, Vector3.Scale(LocalSize(), transform.lossyScale)); }
        }

        internal virtual Vector3 LocalSize()
        {
            return Vector3.one;
        }
    }

    public enum SpriteDrawMode
    {
        Simple,
        Sliced,
        Tiled
    }

    public enum SpriteMaskInteraction
    {
        None,
        VisibleInsideMask,
        VisibleOutsideMask
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        public SpriteMaskInteraction maskInteraction { get; set; }

        internal override Vector3 LocalSize()
        {
            return sprite == null ? Vector3.zero : sprite.bounds.size;
        }
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
        public bool isCustomRangeActive { get; set; }
        public int frontSortingOrder { get; set; }
        public int backSortingOrder { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get; set; }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_positions = new Vector3[0];

        public int positionCount
        {
            get { return m_positions.Length; }
            set { Array.Resize(ref m_positions, value); }
        }

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }

        public void SetPosition(int index, Vector3 position)
        {
            m_positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return m_positions[index];
        }

        public void SetPositions(Vector3[] positions)
        {
            m_positions = (Vector3[])positions.Clone();
        }

        public int GetPositions(Vector3[] positions)
        {
            Array.Copy(m_positions, positions, Math.Min(positions.Length, m_positions.Length));
            return m_positions.Length;
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public bool emitting { get; set; } = true;

        public void Clear()
        {
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }

        public Vector3 GetPoint(float distance)
        {
            return origin + direction * distance;
        }
    }

    public class Camera : Behaviour
    {
        private static Camera s_main;

        /// <summary>
        /// The first enabled camera tagged MainCamera, else the first enabled camera.
        /// </summary>
        public static Camera main
        {
            get
            {
                if (s_main != null && s_main.isActiveAndEnabled)
                    return s_main;
                Camera[] all = Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                // Unity gives null when no enabled camera carries the MainCamera tag; here any
                // enabled camera is taken instead.
                s_main = all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
                return s_main;
            }
        }

        public static Camera current
        {
            get { return main; }
        }

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = Color.black;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.SolidColor;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        private float UnitsPerPixel
        {
            get { return 2f * orthographicSize / Screen.height; }
        }

        /// <summary>
        /// Treats the camera as orthographic and unrotated, whatever orthographic, fieldOfView and
        /// rect say: with orthographicSize 5 and a 1080-pixel-high screen, the screen centre maps
        /// to the camera's x and y and each pixel spans 10/1080 world units.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width / 2f) * UnitsPerPixel, c.y + (position.y - Screen.height / 2f) * UnitsPerPixel, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) / UnitsPerPixel + Screen.width / 2f, (position.y - c.y) / UnitsPerPixel + Screen.height / 2f, position.z - c.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return ScreenToWorldPoint(ViewportToScreenPoint(position));
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            return ScreenToViewportPoint(WorldToScreenPoint(position));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 p = ScreenToWorldPoint(position);
            // The origin lies at the camera's own z rather than on the near clip plane, and the
            // direction is world forward whatever the camera's rotation.
            return new Ray(new Vector3(p.x, p.y, transform.position.z), Vector3.forward);
        }

        public void Render()
        {
        }
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;
        internal float m_normalizedTime;

        public float normalizedTime { get { return m_normalizedTime; } }
        public float length { get { return 1f; } }
        public float speed { get { return 1f; } }
        public bool loop { get { return false; } }
        public int shortNameHash { get { return Animator.StringToHash(m_name ?? string.Empty); } }
        public int fullPathHash { get { return shortNameHash; } }

        public bool IsName(string name)
        {
            return m_name == name || (m_name != null && name.EndsWith("." + m_name));
        }
    }

    public enum AnimatorUpdateMode
    {
        Normal,
        AnimatePhysics,
        UnscaledTime
    }

    /// <summary>
    /// Records the state, parameters and triggers it is told. It has no clips: a state lasts one
    /// second of game time (normalizedTime goes from 0 to 1), and the host is told of each
    /// state played so that it can send the animation events the clips would.
    /// </summary>
    public class Animator : Behaviour
    {
        [NonSerialized] private readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
        [NonSerialized] private string m_state;
        [NonSerialized] private float m_stateStart;

        /// <summary>
        /// Raised with the state or trigger name each time one is played or set.
        /// </summary>
        public static event Action<Animator, string> Played;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool isInitialized { get { return true; } }

        /// <summary>
        /// The state last played (or trigger last set).
        /// </summary>
        public string CurrentState
        {
            get { return m_state; }
        }

        private void Enter(string state)
        {
            m_state = state;
            m_stateStart = Time.time;
            Played?.Invoke(this, state);
        }

        /// <summary>
        /// Multiplies by 31 and adds each character, with int wraparound; the results differ from
        /// Unity's StringToHash, so hashes computed by Unity name no state here.
        /// </summary>
        public static int StringToHash(string name)
        {
            int hash = 0;
            foreach (char c in name)
                hash = hash * 31 + c;
            return hash;
        }

        /// <summary>
        /// Like Unity's, it starts its default state (named "") when it is enabled.
        /// </summary>
        private void OnEnable() { Enter(string.Empty); }

        public void Play(string stateName) { Enter(stateName); }
        public void Play(string stateName, int layer) { Enter(stateName); }
        public void Play(string stateName, int layer, float normalizedTime) { Enter(stateName); m_stateStart = Time.time - normalizedTime; }
        public void Play(int stateNameHash) { Enter(stateNameHash.ToString()); }
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Enter(stateName); }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { Enter(stateName); }
        /// <summary>
        /// Unity clears a trigger when a transition uses it; here it stays true until ResetTrigger
        /// or Rebind, and the trigger's name also becomes the current state.
        /// </summary>
        public void SetTrigger(string name) { m_parameters[name] = true; Enter(name); }
        public void SetTrigger(int id) { SetTrigger(id.ToString()); }
        public void ResetTrigger(string name) { m_parameters.Remove(name); }
        public void SetBool(string name, bool value) { m_parameters[name] = value; }
        public void SetBool(int id, bool value) { SetBool(id.ToString(), value); }
        public bool GetBool(string name) { return m_parameters.TryGetValue(name, out object v) && v is bool && (bool)v; }
        public void SetInteger(string name, int value) { m_parameters[name] = value; }
        public int GetInteger(string name) { return m_parameters.TryGetValue(name, out object v) && v is int ? (int)v : 0; }
        public void SetFloat(string name, float value) { m_parameters[name] = value; }
        public void SetFloat(int id, float value) { SetFloat(id.ToString(), value); }
        public float GetFloat(string name) { return m_parameters.TryGetValue(name, out object v) && v is float ? (float)v : 0f; }
        public bool HasState(int layerIndex, int stateID) { return true; }
        public int GetLayerIndex(string layerName) { return 0; }
        public void SetLayerWeight(int layerIndex, float weight) { }

        public void StopPlayback()
        {
        }

        public void Rebind()
        {
            m_parameters.Clear();
            m_state = null;
        }

        public void Update(float deltaTime)
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_name = m_state, m_normalizedTime = m_state == null ? 0f : (Time.time - m_stateStart) * speed };
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }
    }

    public class Animation : Behaviour
    {
        [NonSerialized] private string m_playing;
        [NonSerialized] private float m_start;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;

        public bool isPlaying
        {
            get { return m_playing != null && Time.time - m_start < 1f; }
        }

        public bool Play()
        {
            return Play(clip == null ? "default" : clip.name);
        }

        public bool Play(string animation)
        {
            m_playing = animation;
            m_start = Time.time;
            return true;
        }

        public void Stop()
        {
            m_playing = null;
        }

        public bool IsPlaying(string name)
        {
            return isPlaying && m_playing == name;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    /// <summary>
    /// Plays its clip for the clip's length in game time (or until stopped, when it loops).
    /// </summary>
    public class AudioSource : Behaviour
    {
        [NonSerialized] private float m_startedAt = -1f;
        [NonSerialized] private float m_pausedAt = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public float panStereo { get; set; }
        public bool ignoreListenerPause { get; set; }

        public bool isPlaying
        {
            get
            {
                if (m_startedAt < 0f || m_pausedAt >= 0f || clip == null)
                    return false;
                return loop || Time.time - m_startedAt < clip.length / Math.Max(pitch, 0.01f);
            }
        }

        public float time
        {
            get { return m_startedAt < 0f ? 0f : Time.time - m_startedAt; }
            set { m_startedAt = Time.time - value; }
        }

        public void Play()
        {
            m_startedAt = Time.time;
            m_pausedAt = -1f;
        }

        public void Play(ulong delay)
        {
            Play();
        }

        public void PlayDelayed(float delay)
        {
            m_startedAt = Time.time + delay;
            m_pausedAt = -1f;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public void Stop()
        {
            m_startedAt = -1f;
            m_pausedAt = -1f;
        }

        public void Pause()
        {
            if (m_startedAt >= 0f && m_pausedAt < 0f)
                m_pausedAt = Time.time;
        }

        public void UnPause()
        {
            if (m_pausedAt >= 0f)
            {
                m_startedAt += Time.time - m_pausedAt;
                m_pausedAt = -1f;
            }
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Bounds bounds
        {
            // A box of the transform's lossyScale at its position; the size, center and radius of
            // the derived colliders are not used.
            get { return new Bounds(transform.position, transform.lossyScale); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }

    public class MeshCollider : Collider
    {
    }

    public class Collider2D : Behaviour
    {
        public Collider2D()
        {
            Engine.s_colliders2D.Add(this);
        }

        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position + (Vector3)offset, transform.lossyScale); }
        }

        /// <summary>
        /// Tests the axis-aligned bounds, so a point near a circle's corner, or inside a polygon's
        /// box but outside its outline, counts as inside.
        /// </summary>
        public bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds
        {
            get { return new Bounds(transform.position + (Vector3)offset, Vector3.Scale(new Vector3(size.x, size.y, 0f), transform.lossyScale)); }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds
        {
            // Uses only the x scale; Unity scales the radius by the larger of the x and y scales.
            get { return new Bounds(transform.position + (Vector3)offset, Vector3.one * radius * 2f * transform.lossyScale.x); }
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        private List<Vector2[]> m_paths = new List<Vector2[]> { new Vector2[0] };

        public Vector2[] points
        {
            get { return m_paths[0]; }
            set { m_paths[0] = value; }
        }

        public int pathCount
        {
            get { return m_paths.Count; }
            set
            {
                while (m_paths.Count < value)
                    m_paths.Add(new Vector2[0]);
                if (m_paths.Count > value)
                    m_paths.RemoveRange(value, m_paths.Count - value);
            }
        }

        public Vector2[] GetPath(int index)
        {
            return m_paths[index];
        }

        public void SetPath(int index, Vector2[] points)
        {
            m_paths[index] = points;
        }
    }

    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public RigidbodyType2D bodyType { get; set; }
        public bool simulated { get; set; } = true;

        /// <summary>
        /// The force goes straight into velocity, with no mass or time step, and nothing here moves
        /// the body by its velocity or by gravity.
        /// </summary>
        public void AddForce(Vector2 force)
        {
            velocity += force;
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public bool overrideSorting { get; set; }
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float planeDistance { get; set; } = 100f;
        public bool pixelPerfect { get; set; }

        public static void ForceUpdateCanvases()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class CanvasRenderer : Component
    {
        private Color m_color = Color.white;

        public void SetColor(Color color)
        {
            m_color = color;
        }

        public Color GetColor()
        {
            return m_color;
        }

        public void SetAlpha(float alpha)
        {
            m_color.a = alpha;
        }

        public float GetAlpha()
        {
            return m_color.a;
        }

        public bool cull { get; set; }
    }

    public enum ParticleSystemSimulationSpace
    {
        Local,
        World,
        Custom
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    public struct ParticleSystemMinMaxGradient
    {
        public ParticleSystemMinMaxGradient(Color color)
        {
            this.color = color;
        }

        public Color color { get; set; }

        public static implicit operator ParticleSystemMinMaxGradient(Color color)
        {
            return new ParticleSystemMinMaxGradient(color);
        }
    }

    public struct ParticleSystemMinMaxCurve
    {
        public ParticleSystemMinMaxCurve(float constant)
        {
            this.constant = constant;
        }

        public float constant { get; set; }

        public static implicit operator ParticleSystemMinMaxCurve(float constant)
        {
            return new ParticleSystemMinMaxCurve(constant);
        }
    }

    /// <summary>
    /// Plays for its duration in game time (or until stopped, when it loops); no particles.
    /// </summary>
    public class ParticleSystem : Component
    {
        [NonSerialized] private float m_startedAt = -1f;
        private float m_duration = 1f;
        private bool m_loop;
        private ParticleSystemMinMaxGradient m_startColor = Color.white;
        private ParticleSystemMinMaxCurve m_startSize = 1f;
        private ParticleSystemMinMaxCurve m_startLifetime = 1f;
        private ParticleSystemMinMaxCurve m_startSpeed = 1f;
        private bool m_emissionEnabled = true;
        private ParticleSystemMinMaxCurve m_rateOverTime = 10f;

        public bool isPlaying
        {
            get { return m_startedAt >= 0f && (m_loop || Time.time - m_startedAt < m_duration); }
        }

        public bool isStopped
        {
            get { return !isPlaying; }
        }

        public bool isPaused
        {
            get { return false; }
        }

        public bool IsAlive()
        {
            // Same as isPlaying; Unity's IsAlive stays true after stopping while emitted particles
            // are still alive.
            return isPlaying;
        }

        public bool IsAlive(bool withChildren)
        {
            return isPlaying;
        }

        public int particleCount
        {
            get { return isPlaying ? 1 : 0; }
        }

        public float time
        {
            get { return m_startedAt < 0f ? 0f : Time.time - m_startedAt; }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            m_startedAt = Time.time;
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true).Where(p => !ReferenceEquals(p, this)))
                    child.m_startedAt = Time.time;
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            // Stops only this system whatever withChildren says, although Play starts the children
            // too; the stop behaviour is ignored as well.
            m_startedAt = -1f;
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            m_startedAt = -1f;
        }

        public void Pause()
        {
        }

        public void Clear()
        {
        }

        public void Clear(bool withChildren)
        {
        }

        public void Emit(int count)
        {
        }

        public void Simulate(float t)
        {
        }

        public MainModule main
        {
            // Each get makes a new MainModule, so values set on the auto-properties held in the
            // struct itself (simulationSpace, simulationSpeed, playOnAwake, maxParticles) are lost
            // after that statement, while Unity's module writes them to the system; they also
            // start at 0 or false rather than Unity's defaults.
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem system)
            {
                m_system = system;
            }

            public float duration { get { return m_system.m_duration; } set { m_system.m_duration = value; } }
            public bool loop { get { return m_system.m_loop; } set { m_system.m_loop = value; } }
            public ParticleSystemMinMaxGradient startColor { get { return m_system.m_startColor; } set { m_system.m_startColor = value; } }
            public ParticleSystemMinMaxCurve startSize { get { return m_system.m_startSize; } set { m_system.m_startSize = value; } }
            public ParticleSystemMinMaxCurve startLifetime { get { return m_system.m_startLifetime; } set { m_system.m_startLifetime = value; } }
            public ParticleSystemMinMaxCurve startSpeed { get { return m_system.m_startSpeed; } set { m_system.m_startSpeed = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get; set; }
            public float simulationSpeed { get; set; }
            public bool playOnAwake { get; set; }
            public int maxParticles { get; set; }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_system;

            internal EmissionModule(ParticleSystem system)
            {
                m_system = system;
            }

            public bool enabled { get { return m_system.m_emissionEnabled; } set { m_system.m_emissionEnabled = value; } }
            public ParticleSystemMinMaxCurve rateOverTime { get { return m_system.m_rateOverTime; } set { m_system.m_rateOverTime = value; } }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }
}
