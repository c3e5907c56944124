// Stand-in for the Unity engine's core (UnityEngine): objects, components, transforms, maths and the main-thread loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private bool destroyed;

        public virtual string name { get; set; }

        public static void Destroy(Object obj)
        {
            // Destruction happens at once here: the object reads as null and leaves its parent
            // immediately, where Unity waits until the end of the frame. Objects that are neither
            // GameObjects nor components are not marked destroyed at all, unlike in Unity.
            if (obj is GameObject gameObject)
            {
                gameObject.transform.parent = null;
                foreach (Component component in gameObject.GetComponentsInChildren<Component>())
                {
                    component.gameObject.destroyed = true;
                    component.destroyed = true;
                }
            }
            else if (obj is Component component)
            {
                component.gameObject.RemoveComponent(component);
                component.destroyed = true;
            }
        }

        // Copies the hierarchy as the engine does: new components, their serialized fields copied, references into the copy re-pointed.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            // Only a GameObject can be copied here, since original is cast to GameObject. Unity
            // also accepts a component and returns the matching component of the copy.
            GameObject copy = CopyHierarchy(original as GameObject, copies);
            foreach (KeyValuePair<Object, Object> pair in copies.Where(p => p.Key is Component))
            {
                CopyFields(pair.Key, pair.Value, typeof(Component), copies);
            }
            copy.name = original.name + "(Clone)";
            copy.transform.localPosition = position;
            copy.transform.localRotation = rotation;
            return copy as T;
        }

        private static GameObject CopyHierarchy(GameObject original, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(original.name);
            copy.layer = original.layer;
            copies[original] = copy;
            foreach (Component component in original.GetComponents<Component>())
            {
                copies[component] = component is Transform ? copy.transform : copy.AddComponent(component.GetType());
            }
            for (int i = 0; i < original.transform.childCount; i++)
            {
                CopyHierarchy(original.transform.GetChild(i).gameObject, copies).transform.parent = copy.transform;
            }
            return copy;
        }

        private static void CopyFields(object from, object to, Type stop, Dictionary<Object, Object> copies)
        {
            for (Type type = from.GetType(); type != stop && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field))
                    {
                        field.SetValue(to, CopyValue(field.GetValue(from), copies));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object obj)
            {
                return copies.TryGetValue(obj, out Object copy) ? copy : obj;
            }
            if (value != null && IsSerializableClass(value.GetType()))
            {
                object copy = Activator.CreateInstance(value.GetType());
                CopyFields(value, copy, typeof(object), copies);
                return copy;
            }
            // An array is returned as it is, so the original and the copy share it, whereas
            // Unity's Instantiate gives the copy its own array.
            return value;
        }

        internal static bool IsSerialized(FieldInfo field)
        {
            return !field.IsInitOnly && !typeof(Delegate).IsAssignableFrom(field.FieldType)
                && (field.IsPublic || field.IsDefined(typeof(SerializeField)));
        }

        internal static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsArray && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object obj && this == obj;
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            // No Awake, OnEnable or Start runs here, unlike Unity, which calls a MonoBehaviour's
            // Awake and OnEnable on an active object before AddComponent returns.
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            // The engine's serializer creates the [Serializable] class values that a field leaves null.
            for (Type t = type; t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field) && IsSerializableClass(field.FieldType) && field.GetValue(component) == null)
                    {
                        field.SetValue(component, Activator.CreateInstance(field.FieldType));
                    }
                }
            }
            components.Add(component);
            return component;
        }

        internal void RemoveComponent(Component component)
        {
            components.Remove(component);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>(GetComponents<T>());
            for (int i = 0; i < transform.childCount; i++)
            {
                found.AddRange(transform.GetChild(i).gameObject.GetComponentsInChildren<T>());
            }
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            T found = GetComponent<T>();
            if (found == null && transform.parent != null)
            {
                return transform.parent.gameObject.GetComponentInParent<T>();
            }
            return found;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                // Setting the parent keeps the local values, so the world position moves with the
                // new parent. Unity's parent setter keeps the world position and adjusts the local
                // values instead.
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// position and rotation can only be read here, whereas Unity's Transform also lets them be
        /// set.
        /// </summary>
        public Vector3 position => parent == null ? localPosition : parent.TransformPoint(localPosition);

        public Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 scaled = new Vector3(point.x * localScale.x, point.y * localScale.y, point.z * localScale.z);
            Vector3 moved = localPosition + localRotation * scaled;
            return parent == null ? moved : parent.TransformPoint(moved);
        }
    }

    public class Camera : Behaviour
    {
        public Camera()
        {
            // Camera.main here is the last Camera constructed, whereas Unity gives the first
            // enabled camera tagged MainCamera.
            main = this;
        }

        public static Camera main { get; private set; }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float length = axis.magnitude;
            if (length == 0)
            {
                return identity;
            }
            float half = angle * MathF.PI / 360.0f;
            float s = MathF.Sin(half) / length;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(half));
        }

        public void ToAngleAxis(out float angle, out Vector3 axis)
        {
            float w = Math.Clamp(this.w, -1.0f, 1.0f);
            angle = 2.0f * MathF.Acos(w) * 180.0f / MathF.PI;
            float s = MathF.Sqrt(1.0f - w * w);
            axis = s < 1e-6f ? new Vector3(1, 0, 0) : new Vector3(x / s, y / s, z / s);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion p = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
            return new Vector3(p.x, p.y, p.z);
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, z, w);
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1, 1);
        public static Color black => new Color(0, 0, 0, 1);
        public static Color red => new Color(1, 0, 0, 1);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F2}, {1:F2}, {2:F2}, {3:F2})", r, g, b, a);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public enum PrimitiveType
    {
        Sphere,
        Capsule,
        Cylinder,
        Cube,
        Plane,
        Quad
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
    }

    public class MeshCollider : Collider
    {
        public bool convex;
    }

    public class Collision
    {
    }

    // The engine's main-thread loop: a host runs one step on it, to the end of the async work that the step started.
    public sealed class UnitySynchronizationContext : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private int operations;

        public override void Post(SendOrPostCallback callback, object state) => queue.Add(() => callback(state));

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
            queue.Add(() => { });
        }

        public void Run(Action step)
        {
            SynchronizationContext previous = Current;
            SetSynchronizationContext(this);
            try
            {
                step();
                // Unity's own context runs posted work once per frame and never blocks. This loop
                // blocks until every async void method started during the step has completed,
                // counted through OperationStarted, and the queue is empty.
                while (Volatile.Read(ref operations) > 0 || queue.Count > 0)
                {
                    try
                    {
                        queue.Take()();
                    }
                    catch (Exception e)
                    {
                        // As the engine does, an exception out of a continuation is logged and the loop goes on.
                        Debug.LogError(e);
                    }
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        Zero = 0,
        One = 1,
        SrcAlpha = 5,
        OneMinusSrcAlpha = 10
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction listener) => listeners.Add(listener);

        public void Invoke()
        {
            foreach (UnityAction listener in listeners)
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.UI
{
    // The uGUI package: the scripts import its namespace and call none of its types.
    internal static class Namespace
    {
    }
}
