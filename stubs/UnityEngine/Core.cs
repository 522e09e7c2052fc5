// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour):
// objects, components and their lifecycle messages, run by EngineHost. Renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        readonly int _id = ++_nextId;
        internal bool _destroyed;

        string _name;

        // A component's name is its GameObject's, as in Unity.
        public string name
        {
            get => this is Component c && c._gameObject != null ? c._gameObject.name : _name;
            set { if (this is Component c && c._gameObject != null) c._gameObject.name = value; else _name = value; }
        }
        public HideFlags hideFlags { get; set; }

        static bool IsNull(Object o) => (object)o == null || o._destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && _destroyed);
        public override int GetHashCode() => _id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, position, rotation);

        public static void Destroy(Object obj)
        {
            if (obj) EngineHost.DestroyLater(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj) EngineHost.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject._keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (var go in EngineHost.SceneObjects)
            {
                if (!go.activeInHierarchy) continue;
                if (go is T t) result.Add(t);
                foreach (var c in go._components) if (c is T ct && !c._destroyed) result.Add(ct);
            }
            return result.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _prefab;
        internal bool _keep;
        Transform _transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            EngineHost.AddRoot(this);
            foreach (var type in components)
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);
        internal bool IsLive => !_prefab && !_destroyed && !EngineHost.Building;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (!IsLive) return;
            if (!was && activeInHierarchy) EngineHost.Activate(this);
            else if (was && !activeInHierarchy) EngineHost.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) => AddComponent(type, true);

        internal Component AddComponent(Type type, bool wake)
        {
            if (type == typeof(RectTransform))
            {
                if (_transform is RectTransform) return _transform;
                var rect = new RectTransform();
                rect.CopyFrom(_transform);
                rect._gameObject = this;
                rect.ReplaceTransform(_transform);
                _components[_components.IndexOf(_transform)] = rect;
                _transform = rect;
                return rect;
            }
            var c = (Component)Activator.CreateInstance(type);
            c._gameObject = this;
            _components.Add(c);
            if (wake && IsLive && activeInHierarchy) EngineHost.Wake(c);
            return c;
        }

        public T GetComponent<T>() => _components.Where(c => !c._destroyed).OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => _components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>(GetComponents<T>());
            foreach (var child in _transform._children)
                if (includeInactive || child.gameObject._activeSelf) result.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            return result.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public static GameObject Find(string name) => EngineHost.SceneObjects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in _components.ToArray()) EngineHost.Send(c, methodName, value);
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken, _started, _enabledCalled;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public string tag { get => _gameObject?.tag; set => _gameObject.tag = value; }

        public T GetComponent<T>() => _gameObject == null ? default : _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject?.GetComponent(type);
        public T[] GetComponents<T>() => _gameObject == null ? new T[0] : _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject == null ? default : _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject == null ? new T[0] : _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _gameObject == null ? default : _gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_gameObject == null || !_gameObject.IsLive || !_gameObject.activeInHierarchy || !_awoken) return;
                if (value) EngineHost.Enable(this);
                else EngineHost.Disable(this);
            }
        }

        public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => EngineHost.StopCoroutine(routine);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal bool Done;
        internal float ResumeAt;
        internal object Waiting;
        internal int SteppedFrame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // Makes a clone of a hierarchy as Instantiate does: new components of the same types, their
    // serialised fields copied, references into the cloned hierarchy pointed at the clone.
    static class Cloner
    {
        static readonly HashSet<Type> Engine = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

        public static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            bool building = EngineHost.Building;
            EngineHost.Building = true;
            GameObject clone;
            try
            {
                clone = CloneTree(source, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            }
            finally { EngineHost.Building = building; }
            clone.name = source.name + "(Clone)";
            if (parent != null)
            {
                clone.transform.SetParent(parent, false);
            }
            else
            {
                clone.transform.position = position ?? source.transform.position;
                clone.transform.rotation = rotation ?? source.transform.rotation;
            }
            if (clone.IsLive && clone.activeInHierarchy) EngineHost.Activate(clone);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.tag = source.tag;
            go._activeSelf = source._activeSelf;
            go.transform.CopyFrom(source.transform);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source._components)
                if (!(c is Transform) && !c._destroyed) map[c] = go.AddComponent(c.GetType(), false);
            foreach (var child in source.transform._children.ToArray())
            {
                var childClone = CloneTree(child.gameObject, map);
                childClone.transform.SetParent(go.transform, false);
            }
            return go;
        }

        static void CopyFields(Component source, Component target, Dictionary<object, object> map)
        {
            if (source is Behaviour b) ((Behaviour)target)._enabled = b._enabled;
            for (var type = source.GetType(); type != null && !Engine.Contains(type); type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (!engineType && !IsSerialized(field)) continue;
                    field.SetValue(target, CopyValue(field.GetValue(source), map));
                }
            }
            Deserialized(target);
        }

        // As Unity's serialiser leaves them after loading: serialised lists, arrays and strings are
        // never null.
        public static void Deserialized(Component c)
        {
            for (var type = c.GetType(); type != null && !Engine.Contains(type) && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(field) || field.GetValue(c) != null) continue;
                    var t = field.FieldType;
                    if (t == typeof(string)) field.SetValue(c, "");
                    else if (t.IsArray) field.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                    else if (t.IsGenericType) field.SetValue(c, Activator.CreateInstance(t));
                }
        }

        static bool IsSerialized(System.Reflection.FieldInfo field)
        {
            if (field.IsInitOnly || (field.Attributes & System.Reflection.FieldAttributes.NotSerialized) != 0) return false;
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false)) return false;
            var t = field.FieldType;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() != typeof(List<>)) return false;
            return true;
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Delegate _: return value;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return copy;
                case IDictionary dictionary:
                    var newDictionary = (IDictionary)Activator.CreateInstance(value.GetType());
                    foreach (DictionaryEntry entry in dictionary) newDictionary[entry.Key] = CopyValue(entry.Value, map);
                    return newDictionary;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum) return value;
            bool plain = type.IsValueType || (type.Attributes & System.Reflection.TypeAttributes.Serializable) != 0 || type.Assembly == typeof(Object).Assembly;
            if (!plain) return value;
            object result = type.IsValueType ? value : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var field in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    field.SetValue(result, CopyValue(field.GetValue(value), map));
            return result;
        }
    }
}
