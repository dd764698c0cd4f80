// A plain stand-in for Unity's player loop, written from the calls that src/ and example/ make; it
// is not Unity. Host is not a Unity member: it is the entry by which the host runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public int frame, fixedStep;
            public double until;
        }

        private static readonly List<Component> all = new List<Component>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<GameObject> toDestroy = new List<GameObject>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static int frame, fixedStep;
        private static double fixedTime;

        /// <summary>
        /// Runs one frame of the given length: Start where due, the fixed steps that the scaled
        /// time covers, Update, the animators, the coroutines, then the frame's destructions.
        /// </summary>
        public static void Frame(float seconds)
        {
            frame++;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.unscaledTime += seconds;
            Time.time += Time.deltaTime;
            runStarts();
            fixedTime += Time.deltaTime;
            while (fixedTime >= Time.fixedDeltaTime)
            {
                fixedTime -= Time.fixedDeltaTime;
                fixedStep++;
                each("FixedUpdate");
                foreach (Rigidbody2D body in live<Rigidbody2D>())
                {
                    // Here a dynamic body moves only by its velocity. This loop applies no gravity
                    // or collisions, which Unity's physics would.
                    if (body.bodyType == RigidbodyType2D.Dynamic && body.gameObject.activeInHierarchy)
                    {
                        body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
                    }
                }
                resume(r => r.steps.Current is WaitForFixedUpdate && r.fixedStep < fixedStep);
            }
            runStarts();
            each("Update");
            foreach (Animator animator in live<Animator>())
            {
                if (animator.enabled && animator.gameObject.activeInHierarchy) animator.Update(Time.deltaTime);
            }
            resume(r => r.frame < frame && (r.steps.Current is WaitForSeconds ? Time.time >= r.until
                : r.steps.Current is WaitForSecondsRealtime ? Time.unscaledTime >= r.until
                : !(r.steps.Current is WaitForFixedUpdate)));
            Input.endFrame();
            foreach (GameObject obj in toDestroy.ToArray()) remove(obj);
            toDestroy.Clear();
        }

        /// <summary>Drops every object, as loading a new scene would, and restarts the clocks.</summary>
        public static void Reset()
        {
            foreach (Component c in all) c.gameObject.destroyed = true;
            all.Clear();
            routines.Clear();
            toDestroy.Clear();
            frame = fixedStep = 0;
            fixedTime = 0;
            Time.time = Time.unscaledTime = 0;
            Time.timeScale = 1;
            Input.fire1 = false;
            Input.endFrame();
        }

        /// <summary>Names a user layer, as the project's tag and layer settings would.</summary>
        public static void NameLayer(int layer, string name) => LayerMask.names[layer] = name;

        internal static IEnumerable<T> live<T>() => all.OfType<T>().ToArray();

        internal static void attach(GameObject obj, Component c)
        {
            c.gameObject = obj;
            obj.components.Add(c);
            all.Add(c);
        }

        // Awake for every behaviour in the active part of the hierarchy that has not had it.
        internal static void awaken(GameObject obj)
        {
            if (!obj.activeInHierarchy) return;
            foreach (Component c in obj.components.ToArray())
            {
                if (c is MonoBehaviour b && !b.awoken)
                {
                    b.awoken = true;
                    call(b, "Awake");
                }
            }
            foreach (Transform child in obj.transform.children.ToArray()) awaken(child.gameObject);
        }

        private static void runStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour b in live<MonoBehaviour>())
                {
                    if (b.awoken && !b.started && !b.dead && b.enabled && b.gameObject.activeInHierarchy)
                    {
                        b.started = any = true;
                        call(b, "Start");
                    }
                }
            }
        }

        private static void each(string method)
        {
            foreach (MonoBehaviour b in live<MonoBehaviour>())
            {
                if (b.started && !b.dead && b.enabled && b.gameObject.activeInHierarchy) call(b, method);
            }
        }

        private static void call(MonoBehaviour b, string method)
        {
            if (!methods.TryGetValue((b.GetType(), method), out MethodInfo m))
            {
                m = methods[(b.GetType(), method)] = b.GetType().GetMethod(method,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            }
            // A script's exception escapes Frame and skips the rest of the frame. Unity instead
            // logs it and goes on calling the other scripts.
            object result = m?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
            if (result is IEnumerator routine) b.StartCoroutine(routine);
        }

        // Runs the routine to its first yield; it is kept while it has more to run.
        internal static void startCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            Routine r = new Routine { owner = owner, steps = steps };
            if (advance(r)) routines.Add(r);
        }

        private static bool advance(Routine r)
        {
            if (!r.steps.MoveNext()) return false;
            r.frame = frame;
            r.fixedStep = fixedStep;
            if (r.steps.Current is WaitForSeconds wait) r.until = Time.time + wait.seconds;
            if (r.steps.Current is WaitForSecondsRealtime realtime) r.until = Time.unscaledTime + realtime.seconds;
            return true;
        }

        // Routines stop when their owner is destroyed or deactivated.
        private static void resume(Func<Routine, bool> due)
        {
            foreach (Routine r in routines.ToArray())
            {
                if (r.owner.dead || !r.owner.gameObject.activeInHierarchy || (due(r) && !advance(r)))
                {
                    routines.Remove(r);
                }
            }
        }

        internal static void destroyAtFrameEnd(GameObject obj)
        {
            if (obj != null) toDestroy.Add(obj);
        }

        private static void remove(GameObject obj)
        {
            obj.transform.setParent(null);
            foreach (Component c in subtree(obj)) all.Remove(c);
            markDestroyed(obj);
        }

        private static void markDestroyed(GameObject obj)
        {
            obj.destroyed = true;
            foreach (Transform child in obj.transform.children) markDestroyed(child.gameObject);
        }

        private static IEnumerable<Component> subtree(GameObject obj) =>
            obj.components.Concat(obj.transform.children.SelectMany(child => subtree(child.gameObject))).ToArray();

        /// <summary>
        /// A deep copy: the object, its components with their field values and its children. A
        /// field that points inside the copied hierarchy points to the copy; others stay. The copy
        /// takes the original's own active flag and wakes once it is whole.
        /// </summary>
        internal static GameObject copy(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = clone(original, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                    {
                        if (t == typeof(MonoBehaviour)) continue;
                        // Private fields are copied too, whereas Unity's Instantiate copies only
                        // serialized fields.
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            f.SetValue(pair.Value, remap(f.GetValue(from), map));
                        }
                    }
                }
            }
            root.name = original.name + "(Clone)";
            root.transform.rotation = rotation;
            root.transform.position = position;
            awaken(root);
            return root;
        }

        private static GameObject clone(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, layer = original.layer, active = original.active };
            copy.transform.setParent(parent);
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            copy.transform.localScale = original.transform.localScale;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components)
            {
                Component n = (Component)Activator.CreateInstance(c.GetType());
                attach(copy, n);
                map[c] = n;
            }
            foreach (Transform child in original.transform.children) clone(child.gameObject, copy.transform, map);
            return copy;
        }

        private static object remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object inside)) return inside;
            if (value is Object[] array)
            {
                Array copied = (Array)array.Clone();
                for (int i = 0; i < copied.Length; i++) copied.SetValue(remap(copied.GetValue(i), map), i);
                return copied;
            }
            // A List or other non-array field comes back as the same object, so the copy shares it
            // with the original. Unity's Instantiate gives the copy its own list with references
            // remapped.
            return value;
        }
    }
}
