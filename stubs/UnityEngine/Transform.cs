// Stand-in for UnityEngine.Transform and RectTransform (Unity engine): the hierarchy, sibling
// order, local and world position, rotation and scale, and the UI rectangle fields.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Position, rotation and scale of an object, and its place in the hierarchy.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        internal readonly List<Transform> Children = new List<Transform>();
        [SerializeField] private Vector3 _localPosition;
        [SerializeField] private Quaternion _localRotation = Quaternion.identity;
        [SerializeField] private Vector3 _localScale = Vector3.one;

        /// <summary>Copies the position, rotation and scale of the other transform (Instantiate).</summary>
        internal virtual void CopyFrom(Transform other)
        {
            _localPosition = other._localPosition;
            _localRotation = other._localRotation;
            _localScale = other._localScale;
        }

        /// <summary>Takes the values and the place in the hierarchy of the transform that this one replaces.</summary>
        internal void TakePlaceOf(Transform other)
        {
            CopyFrom(other);
            _parent = other._parent;
            if (_parent != null)
            {
                var i = _parent.Children.IndexOf(other);
                if (i >= 0) _parent.Children[i] = this;
            }
            Children.AddRange(other.Children);
            foreach (var c in Children) c._parent = this;
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t._parent != null) t = t._parent;
                return t;
            }
        }

        public int childCount { get { return Children.Count; } }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        public Vector3 localEulerAngles
        {
            get { return _localRotation.eulerAngles; }
            set { _localRotation = Quaternion.Euler(value); }
        }

        /// <summary>Hangs a fresh clone under this transform, without SetParent's scene and activity work (Instantiate).</summary>
        internal void AddClonedChild(Transform child)
        {
            child._parent = this;
            Children.Add(child);
        }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        /// <summary>
        /// The point is built from position, rotation and lossyScale taken separately, not from the
        /// full parent matrix as in Unity, so under rotated parents with non-uniform scale the
        /// result can differ from Unity's.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            var before = gameObject.GetComponentsInChildren<Behaviour>(true);
            var worldPos = position;
            var worldRot = rotation;
            var worldScale = lossyScale;
            if (_parent != null) _parent.Children.Remove(this);
            else if (gameObject.OwnScene != null) gameObject.OwnScene.Roots.Remove(gameObject);
            _parent = p;
            if (p != null)
            {
                p.Children.Add(this);
                gameObject.OwnScene = null;
            }
            else
            {
                gameObject.OwnScene = SceneManagement.SceneManager.SceneForNewObjects();
                gameObject.OwnScene.Roots.Add(gameObject);
            }
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                _localScale = new Vector3(ps.x == 0 ? 0 : worldScale.x / ps.x, ps.y == 0 ? 0 : worldScale.y / ps.y, ps.z == 0 ? 0 : worldScale.z / ps.z);
            }
            foreach (var b in before) StandIn.Refresh(b);
        }

        public Transform GetChild(int index) { return Children[index]; }

        public Transform Find(string n)
        {
            var parts = n.Split('/');
            var t = this;
            foreach (var part in parts)
            {
                t = t.Children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public int GetSiblingIndex()
        {
            if (_parent != null) return _parent.Children.IndexOf(this);
            return gameObject.OwnScene != null ? gameObject.OwnScene.Roots.IndexOf(gameObject) : 0;
        }

        public void SetSiblingIndex(int index)
        {
            // A transform without a parent keeps its place here, unlike Unity, where
            // SetSiblingIndex also reorders root objects in their scene.
            if (_parent == null) return;
            _parent.Children.Remove(this);
            index = Mathf.Clamp(index, 0, _parent.Children.Count);
            _parent.Children.Insert(index, this);
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void Rotate(Vector3 eulers) { _localRotation = _localRotation * Quaternion.Euler(eulers); }

        public IEnumerator GetEnumerator() { return Children.ToList().GetEnumerator(); }
    }

    /// <summary>
    /// The UI rectangle of an object: anchors, pivot, size and anchored position.
    /// </summary>
    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 _sizeDelta = new Vector2(100f, 100f);

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            var r = other as RectTransform;
            if (r == null) return;
            _anchorMin = r._anchorMin;
            _anchorMax = r._anchorMax;
            _pivot = r._pivot;
            _sizeDelta = r._sizeDelta;
        }

        public Vector2 anchorMin { get { return _anchorMin; } set { _anchorMin = value; } }
        public Vector2 anchorMax { get { return _anchorMax; } set { _anchorMax = value; } }
        public Vector2 pivot { get { return _pivot; } set { _pivot = value; } }
        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }

        public Vector2 anchoredPosition
        {
            // The anchored position here is simply the local x and y, unlike Unity, where it is
            // measured from the anchor reference point and so differs from localPosition when the
            // anchors do not sit at the parent's pivot.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        private Vector2 ParentSize
        {
            get
            {
                var p = parent as RectTransform;
                return p == null ? Vector2.zero : p.rect.size;
            }
        }

        public Rect rect
        {
            get
            {
                var ps = ParentSize;
                var size = new Vector2(ps.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x, ps.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(_sizeDelta, _pivot); }
            set
            {
                var offset = value - offsetMin;
                _sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot); }
            set
            {
                var offset = value - offsetMax;
                _sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, _pivot);
            }
        }
    }
}
