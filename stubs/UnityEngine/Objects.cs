// Stand-in for the Unity engine's object model (UnityEngine.dll), which can't be had outside the
// Unity editor: a plain scene of named objects, their components and a 2D transform hierarchy
// (no rotation), with only the members that the project's scripts and its host call.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool mDestroyed = false;

        public virtual string name { get; set; }

        // As in Unity, a destroyed object compares equal to null and tests false.
        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.mDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (!a || !b)
            {
                return !a && !b;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal Object CloneMembers()
        {
            return (Object)MemberwiseClone();
        }

        /// <summary>
        /// Clones the whole GameObject of original, with its children and components, keeping its
        /// active state; returns the clone's counterpart of original.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject _source = original as GameObject ?? ((Component)(Object)original).gameObject;
            // Unity runs Awake on the clone's active behaviours before Instantiate returns; in
            // this stub Awake waits for the next EngineLoop.Frame.
            GameObject _clone = _source.Clone(null);
            if (original is GameObject)
            {
                return (T)(Object)_clone;
            }
            return (T)(Object)_clone.mComponents[_source.mComponents.IndexOf((Component)(Object)original)];
        }

        /// <summary>
        /// Components of type T on active objects, in creation order.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            List<T> _found = new List<T>();
            foreach (Component _comp in EngineLoop.sComponents)
            {
                if (_comp is T _t && _comp.gameObject.activeInHierarchy)
                {
                    _found.Add(_t);
                }
            }
            return _found.ToArray();
        }

        /// <summary>
        /// Unity destroys at the end of the current frame and calls OnDisable and OnDestroy; this
        /// stub destroys at once and calls neither, so the object tests false right after the call.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject _go)
            {
                _go.transform.parent = null;
                _go.DestroyTree();
                return;
            }
            Component _comp = (Component)obj;
            _comp.mDestroyed = true;
            _comp.gameObject.mComponents.Remove(_comp);
            EngineLoop.sComponents.Remove(_comp);
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> mComponents = new List<Component>();
        private bool mActiveSelf = true;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            EngineLoop.sObjects.Add(this);
            transform = AddComponent<Transform>();
        }

        public bool activeSelf
        {
            get { return mActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return mActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// In this stub only the flag changes, whereas Unity calls OnEnable or OnDisable, and Awake
        /// on first activation, at once.
        /// </summary>
        public void SetActive(bool value)
        {
            mActiveSelf = value;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component _comp in mComponents)
            {
                if (_comp is T _t)
                {
                    return _t;
                }
            }
            return null;
        }

        /// <summary>
        /// When the object is active, Unity calls Awake on a new behaviour inside AddComponent; in
        /// this stub Awake waits for the next frame.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T _comp = new T();
            Attach(_comp);
            return _comp;
        }

        private void Attach(Component comp)
        {
            comp.gameObject = this;
            mComponents.Add(comp);
            EngineLoop.sComponents.Add(comp);
        }

        /// <summary>
        /// Components of type T on this object and its active children, depth first.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> _found = new List<T>();
            CollectInChildren(_found);
            return _found.ToArray();
        }

        private void CollectInChildren<T>(List<T> found) where T : Component
        {
            foreach (Component _comp in mComponents)
            {
                if (_comp is T _t)
                {
                    found.Add(_t);
                }
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject _child = transform.GetChild(i).gameObject;
                if (_child.activeSelf)
                {
                    _child.CollectInChildren(found);
                }
            }
        }

        /// <summary>
        /// Finds an active object by name; "A/B/C" matches an object named C whose parents are
        /// named B then A.
        /// </summary>
        public static GameObject Find(string name)
        {
            string[] _path = name.Split('/');
            foreach (GameObject _obj in EngineLoop.sObjects)
            {
                if (!_obj.activeInHierarchy)
                {
                    continue;
                }
                Transform _t = _obj.transform;
                int i = _path.Length - 1;
                while (i >= 0 && _t != null && _t.name == _path[i])
                {
                    _t = _t.parent;
                    i--;
                }
                if (i < 0)
                {
                    return _obj;
                }
            }
            return null;
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject _clone = new GameObject(parent == null ? name + "(Clone)" : name);
            _clone.tag = tag;
            _clone.mActiveSelf = mActiveSelf;
            _clone.transform.parent = parent;
            _clone.transform.localPosition = transform.localPosition;
            _clone.transform.localScale = transform.localScale;
            foreach (Component _comp in mComponents)
            {
                if (_comp is Transform)
                {
                    continue;
                }
                // MemberwiseClone copies every field shallowly, so a field that points at another
                // object of the source tree still points there in the copy, unlike Unity's
                // Instantiate, which repoints references inside the cloned hierarchy to their
                // clones.
                Component _copy = (Component)_comp.CloneMembers();
                _copy.mAwoken = false;
                _copy.mStarted = false;
                _clone.Attach(_copy);
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.Clone(_clone.transform);
            }
            return _clone;
        }

        internal void DestroyTree()
        {
            while (transform.childCount > 0)
            {
                GameObject _child = transform.GetChild(0).gameObject;
                _child.transform.parent = null;
                _child.DestroyTree();
            }
            mDestroyed = true;
            foreach (Component _comp in mComponents)
            {
                _comp.mDestroyed = true;
                EngineLoop.sComponents.Remove(_comp);
            }
            EngineLoop.sObjects.Remove(this);
        }
    }

    public class Component : Object
    {
        internal bool mAwoken = false;
        internal bool mStarted = false;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;

        public bool isActiveAndEnabled
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
    }

    /// <summary>
    /// Position and scale without rotation; children follow their parent.
    /// </summary>
    public class Transform : Component
    {
        private Transform mParent = null;
        private List<Transform> mChildren = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
            set
            {
                if (mParent == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 _offset = value - mParent.position;
                Vector3 _scale = mParent.lossyScale;
                localPosition = new Vector3(_offset.x / _scale.x, _offset.y / _scale.y, _offset.z / _scale.z);
            }
        }

        public Vector3 lossyScale
        {
            get
            {
                if (mParent == null)
                {
                    return localScale;
                }
                Vector3 _scale = mParent.lossyScale;
                return new Vector3(_scale.x * localScale.x, _scale.y * localScale.y, _scale.z * localScale.z);
            }
        }

        /// <summary>
        /// Setting the parent keeps the world position.
        /// </summary>
        public Transform parent
        {
            get { return mParent; }
            set
            {
                Vector3 _world = position;
                if (mParent != null)
                {
                    mParent.mChildren.Remove(this);
                }
                mParent = value;
                if (mParent != null)
                {
                    mParent.mChildren.Add(this);
                }
                position = _world;
            }
        }

        public int childCount
        {
            get { return mChildren.Count; }
        }

        public Transform GetChild(int index)
        {
            return mChildren[index];
        }

        public Transform FindChild(string name)
        {
            // Only a direct child with exactly that name matches, unlike Unity, which reads a name
            // containing '/' as a path down the hierarchy.
            return mChildren.Find(_child => _child.name == name);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 _scale = lossyScale;
            return position + new Vector3(point.x * _scale.x, point.y * _scale.y, point.z * _scale.z);
        }
    }
}
