// Stand-in for Unity's cameras, renderers, materials and shaders: plain state, draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        // The first live, enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var cam in FindObjectsOfType<Camera>())
                    if (cam != null && cam.enabled && cam.gameObject != null && cam.gameObject.activeInHierarchy && cam.gameObject.tag == "MainCamera")
                        return cam;
                return null;
            }
        }

        // Perspective projection onto Screen.width x Screen.height; z is the depth in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = 1f / (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0);
            float aspect = (float)Screen.width / Screen.height;
            float x = (local.x * f / aspect / local.z + 1f) * 0.5f * Screen.width;
            float y = (local.y * f / local.z + 1f) * 0.5f * Screen.height;
            return new Vector3(x, y, local.z);
        }
    }

    public class Canvas : Behaviour { }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null || cam.gameObject == null) return new Vector2(worldPoint.x, worldPoint.y);
            Vector3 p = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(p.x, p.y);
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> registered = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        // Host side: makes Find(name) return a shader.
        public static Shader Register(string name)
        {
            if (!registered.TryGetValue(name, out var shader))
                registered[name] = shader = new Shader { name = name };
            return shader;
        }

        /// <summary>
        /// Only names passed to Register are found here; Unity finds shaders included in the build.
        /// </summary>
        public static Shader Find(string name) => registered.TryGetValue(name, out var shader) ? shader : null;

        /// <summary>
        /// Ids run 1, 2, 3 in order of first use, so they match none of Unity's ids.
        /// </summary>
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id))
                ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        internal Renderer owner;

        public Shader shader { get; set; }

        public Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            colors = new Dictionary<int, Color>(source.colors);
            floats = new Dictionary<int, float>(source.floats);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        /// <summary>
        /// A missing property silently gives a zero colour here; Unity also logs an error for it.
        /// </summary>
        public Color GetColor(int nameID) => colors.TryGetValue(nameID, out var c) ? c : default(Color);
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => colors[nameID] = value;

        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out var f) ? f : 0f;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => floats[nameID] = value;
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];

        public bool enabled { get; set; } = true;

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set { shared = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set
            {
                if (shared.Length == 0) shared = new Material[1];
                shared[0] = value;
            }
        }

        // Like Unity, reading material/materials swaps in a per-renderer copy of each shared
        // material, named "<name> (Instance)", made once.
        public Material material
        {
            get
            {
                if (shared.Length == 0) shared = new Material[1];
                return Instance(0);
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < shared.Length; i++) Instance(i);
                return (Material[])shared.Clone();
            }
            set { sharedMaterials = value; }
        }

        Material Instance(int i)
        {
            if (shared[i] == null || shared[i].owner != this)
            {
                shared[i] = shared[i] == null ? new Material() : new Material(shared[i]) { name = shared[i].name + " (Instance)" };
                shared[i].owner = this;
            }
            return shared[i];
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;

        public void Clear() { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    public class Sprite : Object { }
}
