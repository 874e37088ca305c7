// Stand-in for the Unity engine's objects, components and value types: a plain scene of
// GameObjects with the members the game's scripts call. Nothing is rendered.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Object
    {
        public virtual string name { get; set; }

        public static GameObject Instantiate(GameObject original) => Clone(original, original.name + "(Clone)");

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The stand-in keeps no rotation.
            var copy = Instantiate(original);
            copy.transform.position = position;
            return copy;
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = Instantiate(original);
            copy.transform.SetParent(parent);
            return copy;
        }

        static GameObject Clone(GameObject original, string name)
        {
            var copy = new GameObject(name);
            copy.activeSelf = original.activeSelf;
            copy.transform.position = original.transform.position;
            foreach (var component in original.components.Where(c => c is not Transform))
            {
                copy.components.Add(component.CopyTo(copy));
            }
            foreach (var child in original.transform.children)
            {
                Clone(child.gameObject, child.name).transform.SetParent(copy.transform);
            }
            return copy;
        }

        /// <summary>Takes the object and its children out of the scene at once.</summary>
        public static void Destroy(Object obj)
        {
            // Destroying a component does nothing in this stub, whereas Unity removes that
            // component from its object.
            if (obj is not GameObject gameObject) return;
            gameObject.transform.SetParent(null);
            foreach (var child in gameObject.transform.children.ToList())
            {
                Destroy(child.gameObject);
            }
            Engine.objects.Remove(gameObject);
        }

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy =>
            activeSelf && Engine.objects.Contains(this) && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public Transform transform => (Transform)components[0];

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Looks on this object, then its children depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            // Activity is not checked in this stub, whereas Unity by default returns only
            // components on active objects.
            var found = GetComponent<T>();
            foreach (var child in transform.children)
            {
                if (found != null) return found;
                found = child.gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public static GameObject Find(string name) =>
            Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        /// <summary>A copy of this component, its fields copied, on another object.</summary>
        internal Component CopyTo(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// This is a plain world position, so moving a parent leaves its children where they are,
        /// whereas in Unity children follow their parent.
        /// </summary>
        public Vector3 position;
        public Transform parent { get; private set; }
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resumeAt;
        internal int frame;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class Collider : Component { }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        /// <summary>
        /// The force is added straight to velocity at once, with no mass or time step and no
        /// physics moving the body afterwards. With Unity's default force mode, velocity changes by
        /// force times the physics step over mass.
        /// </summary>
        public void AddForce(Vector3 force) => velocity = velocity + force;
    }

    public class Camera : Component
    {
        /// <summary>
        /// Any active Camera counts in this stub, whereas Unity returns the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();

        /// <summary>A ray straight ahead from the screen point; one screen unit is one world unit.</summary>
        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray(transform.position + new Vector3(position.x, position.y, 0), new Vector3(0, 0, 1));
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Transform transform { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>Hits the nearest active Collider whose unit box around its position holds the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float nearest = float.MaxValue;
            foreach (var collider in Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Collider>()).Where(c => c != null))
            {
                float distance = Distance(ray, collider.transform.position);
                if (distance < nearest)
                {
                    nearest = distance;
                    hitInfo.transform = collider.transform;
                }
            }
            return hitInfo.transform != null;
        }

        /// <summary>How far along the ray it enters the unit box around center; MaxValue for a miss.</summary>
        static float Distance(Ray ray, Vector3 center)
        {
            float near = 0, far = float.MaxValue;
            for (int axis = 0; axis < 3; axis++)
            {
                float origin = ray.origin[axis], direction = ray.direction[axis];
                float min = center[axis] - 0.5f, max = center[axis] + 0.5f;
                if (direction == 0)
                {
                    if (origin < min || origin > max) return float.MaxValue;
                    continue;
                }
                float enter = (min - origin) / direction, exit = (max - origin) / direction;
                near = System.Math.Max(near, System.Math.Min(enter, exit));
                far = System.Math.Min(far, System.Math.Max(enter, exit));
                if (near > far) return float.MaxValue;
            }
            return near;
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        internal float this[int axis] => axis == 0 ? x : axis == 1 ? y : z;

        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public enum KeyCode { Space = 32 }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        /// <summary>
        /// This can never return max, whereas Unity's float Range includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
        public static void LogError(object message) => System.Console.Error.WriteLine(message);
    }
}
