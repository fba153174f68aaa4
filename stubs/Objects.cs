// Stand-in for Unity's engine (not Unity's code): objects, components, the hierarchy and
// transforms, written from the calls the game's scripts make.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model. A GameObject registers itself with Engine when it is
    /// constructed, and components join it through Attach. activeInHierarchy, Wake and the
    /// coroutine list tie an object's activity to the engine loop. Instantiate clones a tree with
    /// fresh components, then copies their fields and points references inside the tree at the
    /// clones.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        // As in Unity, a destroyed object is false in a bool test and equals null.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a || b ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.pendingDestroy.Add((GameObject)obj);

        public static void DontDestroyOnLoad(Object obj)
        {
            Transform t = obj is GameObject g ? g.transform : ((Component)obj).transform;
            while (t.parent) t = t.parent;
            t.gameObject.kept = true;
        }

        /// <summary>Clones a GameObject tree and parents it, keeping its local position.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = Clone((GameObject)(Object)original, map);
            foreach (var pair in map)
                if (!(pair.Key is GameObject) && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            clone.transform.SetParent(parent, false);
            Engine.Wake(clone);
            return (T)(Object)clone;
        }

        static GameObject Clone(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? typeof(RectTransform) : typeof(Transform));
            go.activeSelf = src.activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localEulerAngles = src.transform.localEulerAngles;
            go.transform.localScale = src.transform.localScale;
            if (src.transform is RectTransform r) ((RectTransform)go.transform).sizeDelta = r.sizeDelta;
            foreach (Component c in src.components)
                if (!(c is Transform)) map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (Transform child in src.transform.children)
                Clone(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        // Values, strings and object references are copied (references inside the tree point at
        // the clones); other references keep the clone's own initial value.
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(from);
                    // Private fields are copied too unless they are marked NonSerialized, unlike
                    // Unity, which copies only public fields and those marked SerializeField.
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || !(v == null || v is ValueType || v is string || v is Object)) continue;
                    if (v is Object o && map.TryGetValue(o, out Object m)) v = m;
                    f.SetValue(to, v);
                }
        }
    }

    public class GameObject : Object
    {
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool kept, asset;
        public bool activeSelf { get; internal set; } = true;

        public GameObject(string name = "GameObject", params Type[] types)
        {
            this.name = name;
            asset = Engine.buildingAsset;
            transform = (Transform)Attach(Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
            Engine.objects.Add(this);
            if (Engine.loading) Engine.loaded.Add(this);
            foreach (Type t in types)
                if (!typeof(Transform).IsAssignableFrom(t)) Attach((Component)Activator.CreateInstance(t));
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        /// <summary>Prefab assets are never in the hierarchy: not found, woken or updated.</summary>
        public bool activeInHierarchy => !destroyed && !asset && activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            // Deactivating stops the coroutines of objects that are no longer active but sends no
            // OnDisable, unlike Unity, which calls OnDisable.
            if (was == activeInHierarchy) return;
            if (value) Engine.Wake(this);
            else Engine.coroutines.RemoveAll(r => !r.owner.gameObject.activeInHierarchy);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = (T)Attach(new T());
            if (c is MonoBehaviour m && activeInHierarchy && !Engine.loading) Engine.Wake(m);
            return c;
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            return found;
        }

        /// <summary>The first active object with that name.</summary>
        public static GameObject Find(string name) => Engine.objects.Find(g => g.name == name && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field in this stub: setting it sends neither OnEnable nor OnDisable, unlike
        /// Unity, where it does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        /// <summary>Runs the coroutine at once up to its first yield.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var r = new Engine.Routine { owner = this, body = routine };
            Engine.coroutines.Add(r);
            Engine.Resume(r);
        }

        public void StopCoroutine(IEnumerator routine) => Engine.coroutines.RemoveAll(r => r.body == routine);
    }

    /// <summary>2D transform: position, rotation about z and scale.</summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;
        internal List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public Vector3 position
        {
            get => parent ? parent.TransformPoint(localPosition) : localPosition;
            set => localPosition = parent ? parent.InverseTransformPoint(value) : value;
        }

        internal float angle
        {
            get => (parent ? parent.angle : 0) + localEulerAngles.z;
            set => localEulerAngles.z = value - (parent ? parent.angle : 0);
        }

        public Quaternion rotation
        {
            get => new Quaternion(0, 0, Mathf.Sin(angle * Mathf.PI / 360), Mathf.Cos(angle * Mathf.PI / 360));
            set => angle = Mathf.Atan2(value.z, value.w) * 360 / Mathf.PI;
        }

        Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = Rotate(new Vector3(p.x * localScale.x, p.y * localScale.y, p.z), localEulerAngles.z) + localPosition;
            return parent ? parent.TransformPoint(q) : q;
        }

        Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = Rotate((parent ? parent.InverseTransformPoint(p) : p) - localPosition, -localEulerAngles.z);
            return new Vector3(q.x / localScale.x, q.y / localScale.y, q.z);
        }

        static Vector3 Rotate(Vector3 v, float degrees)
        {
            double a = degrees * Math.PI / 180, c = Math.Cos(a), s = Math.Sin(a);
            return new Vector3((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// The rect is always centred and equal to sizeDelta; in Unity that holds only for a
        /// centred pivot and anchors that do not stretch.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}
