// Stands in for Unity's engine: objects, their components and scripts, the transform hierarchy and
// Instantiate's cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Unlike Unity, the clone keeps the original's name with no "(Clone)" suffix, and its
        /// scripts get Awake on the next frame rather than during Instantiate.
        /// </summary>
        public static GameObject Instantiate(GameObject original) => Clone(original, null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clone = Clone(original, null);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        public static GameObject Instantiate(GameObject original, Transform parent) => Clone(original, parent);

        /// <summary>The object leaves the scene at the end of the frame once t seconds have passed.</summary>
        public static void Destroy(Object obj, float t = 0) => Engine.Destroy((GameObject)obj, Time.time + t);

        /// <summary>
        /// Copies the object with its children and components; a field of a copied component that
        /// points at a part of the original points at the clone's own part.
        /// </summary>
        static GameObject Clone(GameObject original, Transform parent)
        {
            var parts = new Dictionary<Object, Object>();
            var clone = Copy(original, parent, parts);
            foreach (var part in parts.Values)
            {
                if (part is not Component component || part is Transform)
                    continue;
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(component) is Object value && parts.TryGetValue(value, out var own))
                            field.SetValue(component, own);
            }
            return clone;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> parts)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.SetActive(original.activeSelf);
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            parts[original] = copy;
            parts[original.transform] = copy.transform;
            foreach (var component in original.components)
                if (component is not Transform)
                    parts[component] = component.CopyTo(copy);
            foreach (var child in original.transform.children)
                Copy(child.gameObject, copy.transform, parts);
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public int layer;
        /// <summary>Stand-in only: an asset that the example makes; it never runs, its clones do.</summary>
        public bool prefab;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null ? !prefab : transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Sends no OnEnable or OnDisable here, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public bool CompareTag(string tag) => this.tag == tag;

        public T GetComponent<T>()
        {
            foreach (var component in components)
                if (component is T found)
                    return found;
            return default;
        }

        /// <summary>
        /// Awake waits for the next frame here, where Unity runs it within AddComponent on an
        /// active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        internal Component CopyTo(GameObject owner)
        {
            // The copy is shallow, so an array or list field stays shared with the original, where
            // Unity's Instantiate gives the clone its own.
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            owner.components.Add(copy);
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);

        public void StartCoroutine(string methodName) =>
            Engine.StartCoroutine(this, (IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, null), methodName);

        public void StopCoroutine(string methodName) => Engine.coroutines.RemoveAll(c => c.owner == this && c.name == methodName);
    }

    /// <summary>Position and z rotation, local to the parent; children follow their parent.</summary>
    public class Transform : Component
    {
        Transform _parent;
        float angle;
        public Vector3 localPosition;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>Setting the parent keeps the local position and rotation.</summary>
        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
            }
        }

        float worldAngle => angle + (parent == null ? 0 : parent.worldAngle);

        public Quaternion localRotation
        {
            get => Quaternion.Euler(0, 0, angle);
            set => angle = value.eulerAngles.z;
        }

        public Quaternion rotation
        {
            get => Quaternion.Euler(0, 0, worldAngle);
            // Only the z angle is kept here; x and y rotation are dropped, unlike Unity.
            set => angle = value.eulerAngles.z - (parent == null ? 0 : parent.worldAngle);
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + Turn(localPosition, parent.worldAngle);
            set => localPosition = parent == null ? value : Turn(value - parent.position, -parent.worldAngle);
        }

        public void Translate(Vector3 translation) => position = position + Turn(translation, worldAngle);

        internal Vector2 TransformPoint(Vector2 point) => position + Turn(point, worldAngle);

        static Vector3 Turn(Vector3 v, float degrees)
        {
            float cos = Mathf.Cos(degrees * Mathf.Deg2Rad), sin = Mathf.Sin(degrees * Mathf.Deg2Rad);
            return new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class WaitForFixedUpdate { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
