// A plain stand-in for Unity's objects, components and transforms, written from the calls that
// src/ and example/ make; it is not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        internal virtual bool dead => destroyed;

        // A destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.dead, bNull = b is null || b.dead;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original) =>
            Host.copy(original, original.transform.position, original.transform.rotation);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Host.copy(original, position, rotation);

        public static T[] FindObjectsOfType<T>() where T : Component =>
            Host.live<T>().Where(c => !c.dead && c.gameObject.activeInHierarchy).ToArray();

        // Takes effect at the end of the frame, children included.
        public static void Destroy(GameObject obj) => Host.destroyAtFrameEnd(obj);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }

        /// <summary>
        /// With no argument the name is "GameObject", unlike Unity, which names a new GameObject
        /// "New Game Object".
        /// </summary>
        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy)
            {
                Host.awaken(this);
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            Host.attach(this, c);
            if (c is MonoBehaviour && activeInHierarchy)
            {
                Host.awaken(this);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found) return found;
            }
            return default;
        }

        // Like Unity's default, inactive children are left out.
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            collect(found);
            return found.ToArray();
        }

        private void collect<T>(List<T> found)
        {
            foreach (Component c in components)
            {
                if (c is T t) found.Add(t);
            }
            foreach (Transform child in transform.children)
            {
                if (child.gameObject.activeSelf) child.gameObject.collect(found);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool dead => gameObject.destroyed;

        public bool CompareTag(string other) => gameObject.tag == other;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>
        /// Returns nothing, unlike Unity's StartCoroutine, which returns a Coroutine handle.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Host.startCoroutine(this, routine);
    }

    // Holds the world position; children move with their parent.
    public class Transform : Component, IEnumerable
    {
        private Vector3 worldPosition;
        private float angle;
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localScale = Vector3.one;

        internal Transform(GameObject owner)
        {
            gameObject = owner;
        }

        public Vector3 position
        {
            get => worldPosition;
            set => move(value - worldPosition);
        }

        private void move(Vector3 by)
        {
            worldPosition += by;
            foreach (Transform child in children) child.move(by);
        }

        // Setting the parent keeps the world position.
        public Transform parent
        {
            get => parentTransform;
            set => setParent(value);
        }

        internal void setParent(Transform value)
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }

        // Only the z angle is kept, within 0..360.
        public Vector3 eulerAngles
        {
            get => new Vector3(0, 0, angle);
            set => angle = ((value.z % 360f) + 360f) % 360f;
        }

        public Quaternion rotation
        {
            get => new Quaternion { z = angle };
            set => eulerAngles = new Vector3(0, 0, value.z);
        }

        public Vector3 up
        {
            get
            {
                double r = angle * Math.PI / 180;
                // Both parts are rounded to six decimals, which Unity does not do, so at 90
                // degrees up is exactly (-1, 0, 0) here.
                return new Vector3((float)Math.Round(-Math.Sin(r), 6), (float)Math.Round(Math.Cos(r), 6), 0);
            }
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}
