// Stand-in for Unity's Transform and RectTransform: poses kept consistent through the parent chain.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> _children = new List<Transform>();
        Transform _parent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root => _parent == null ? this : _parent.root;
        public Transform GetChild(int index) => _children[index];

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(rotation) * (point - position);
            var scale = lossyScale;
            return new Vector3(scale.x == 0f ? 0f : local.x / scale.x, scale.y == 0f ? 0f : local.y / scale.y, scale.z == 0f ? 0f : local.z / scale.z);
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (_parent == newParent) return;
            var worldPosition = position;
            var worldRotation = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (_parent != null) _parent._children.Remove(this);
            else EngineHost.RemoveRoot(gameObject);
            _parent = newParent;
            if (_parent != null) _parent._children.Add(this);
            else EngineHost.AddRoot(gameObject);
            // Only position and rotation are restored; Unity's SetParent with worldPositionStays
            // also keeps world scale by changing localScale.
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            if (!gameObject.IsLive) return;
            if (!wasActive && gameObject.activeInHierarchy) EngineHost.Activate(gameObject);
            else if (wasActive && !gameObject.activeInHierarchy) EngineHost.Deactivate(gameObject);
        }

        /// <summary>
        /// Only a direct child whose name equals childName matches, whereas Unity also takes a
        /// slash-separated path.
        /// </summary>
        public Transform Find(string childName)
        {
            foreach (var child in _children)
                if (child.gameObject.name == childName) return child;
            return null;
        }

        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);

        public void LookAt(Transform target) => LookAt(target.position);

        public void Translate(Vector3 translation) => position += rotation * translation;

        internal virtual void CopyFrom(Transform source)
        {
            localPosition = source.localPosition;
            localRotation = source.localRotation;
            localScale = source.localScale;
        }

        internal void ReplaceTransform(Transform old)
        {
            _parent = old._parent;
            if (_parent != null) _parent._children[_parent._children.IndexOf(old)] = this;
            foreach (var child in old._children)
            {
                child._parent = this;
                _children.Add(child);
            }
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Here these values are independent, whereas in Unity setting one of them updates the
        /// related others.
        /// </summary>
        public Vector2 anchoredPosition { get; set; }
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        internal override void CopyFrom(Transform source)
        {
            base.CopyFrom(source);
            if (source is RectTransform rect)
            {
                anchoredPosition = rect.anchoredPosition;
                anchorMin = rect.anchorMin;
                anchorMax = rect.anchorMax;
                offsetMin = rect.offsetMin;
                offsetMax = rect.offsetMax;
                sizeDelta = rect.sizeDelta;
            }
        }
    }
}
