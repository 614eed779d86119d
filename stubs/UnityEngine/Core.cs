// Stands in for the Unity engine: the objects, components and frame loop that the components in
// src/ and the example call, with the engine's layout arithmetic and no rotation or scale.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Clones the original's GameObject, with its components and child objects, under parent
        /// and returns the clone's matching component.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Only a component is accepted here: passing a GameObject throws InvalidCastException,
            // unlike Unity, which clones it.
            Component source = (Component)(Object)original;
            GameObject copy = GameObject.Clone(source.gameObject, parent);
            return (T)(Object)copy.components[source.gameObject.components.IndexOf(source)];
        }

        /// <summary>
        /// Takes a GameObject out of the scene: it leaves its parent and its behaviours get no more
        /// frames.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Only a GameObject may be passed here, unlike Unity, which also destroys a single
            // component. The object is deactivated and unparented at once, whereas Unity destroys
            // it at the end of the frame.
            GameObject gameObject = (GameObject)obj;
            gameObject.SetActive(false);
            gameObject.transform.parent = null;
        }
    }

    /// <summary>
    /// Every GameObject has a RectTransform, as UI objects do.
    /// </summary>
    public class GameObject : Object
    {
        public string name;
        internal readonly List<Component> components = new List<Component>();
        private bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<RectTransform>();
        }

        private GameObject()
        {
        }

        public Transform transform { get { return (Transform)components[0]; } }

        internal bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Unlike Unity, no OnEnable or OnDisable is sent.
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                    return found;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Unlike Unity, no Awake or OnEnable is called when the component is added.
            T component = new T();
            Attach(component);
            return component;
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                behaviour.started = false;
                Engine.behaviours.Add(behaviour);
            }
        }

        internal static GameObject Clone(GameObject source, Transform parent)
        {
            GameObject copy = new GameObject();
            // The clone keeps the source's name, while Unity appends "(Clone)".
            copy.name = source.name;
            copy.activeSelf = source.activeSelf;
            foreach (Component component in source.components)
                copy.Attach(component.Copy());
            copy.transform.children = new List<Transform>();
            copy.transform.parent = parent;
            foreach (Transform child in source.transform.children)
                Clone(child.gameObject, copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    public abstract class Transform : Component
    {
        internal Transform parentValue;
        internal List<Transform> children = new List<Transform>();

        /// <summary>
        /// Setting it keeps the local layout values, as SetParent(parent, false) does.
        /// </summary>
        public Transform parent
        {
            get { return parentValue; }
            set
            {
                if (parentValue != null)
                    parentValue.children.Remove(this);
                parentValue = value;
                if (value != null)
                    value.children.Add(this);
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// The pivot's world position: the local positions added up through the parents.
        /// </summary>
        public Vector3 position
        {
            get
            {
                Vector2 world = parentValue == null ? PivotInParent() : (Vector2)parentValue.position + PivotInParent();
                return new Vector3(world.x, world.y, 0);
            }
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            return point - position;
        }

        internal abstract Vector2 PivotInParent();
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical,
        }

        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition = Vector2.zero;
        public Vector2 sizeDelta = new Vector2(100, 100);

        private Rect parentRect
        {
            get { return parentValue == null ? new Rect(0, 0, 0, 0) : ((RectTransform)parentValue).rect; }
        }

        /// <summary>
        /// The size is the anchors' span of the parent rect plus sizeDelta, and the rect lies
        /// around the pivot.
        /// </summary>
        public Rect rect
        {
            get
            {
                Rect area = parentRect;
                float width = (anchorMax.x - anchorMin.x) * area.width + sizeDelta.x;
                float height = (anchorMax.y - anchorMin.y) * area.height + sizeDelta.y;
                return new Rect(-pivot.x * width, -pivot.y * height, width, height);
            }
        }

        internal override Vector2 PivotInParent()
        {
            Rect area = parentRect;
            return new Vector2(
                area.x + Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x) * area.width + anchoredPosition.x,
                area.y + Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y) * area.height + anchoredPosition.y);
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect area = parentRect;
            if (axis == Axis.Horizontal)
                sizeDelta.x = size - (anchorMax.x - anchorMin.x) * area.width;
            else
                sizeDelta.y = size - (anchorMax.y - anchorMin.y) * area.height;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    /// <summary>
    /// The engine's part of a frame.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        /// <summary>
        /// Sets Time.deltaTime, calls Start once on each active behaviour that has not started,
        /// then LateUpdate on each active one.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            // Unity also calls Awake, OnEnable and Update; this loop never does.
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.started && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.gameObject.activeInHierarchy)
                    Call(behaviour, "LateUpdate");
            }
        }

        private static void Call(MonoBehaviour behaviour, string method)
        {
            MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
                info.Invoke(behaviour, null);
        }
    }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    public class DisallowMultipleComponent : Attribute
    {
    }

    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }
}
