// Stand-in for the Unity engine: objects, components and their hierarchy, as the game's scripts use them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps objects, components and the transform tree in plain lists; activating or reparenting
    /// walks the subtree to wake or stop its scripts.
    /// </summary>
    public class Object
    {
        static int lastId;
        readonly int id = ++lastId;

        public virtual string name { get; set; }

        public int GetInstanceID() {
            return id;
        }

        /// <summary>
        /// Only a GameObject is handled, at once, by deactivating and detaching it. A component
        /// passed here stays in place, and a destroyed object never compares equal to null, unlike
        /// Unity.
        /// </summary>
        public static void Destroy(Object obj) {
            var go = obj as GameObject;
            if (go == null) {
                return;
            }
            go.SetActive(false);
            go.transform.SetParent(null);
            foreach (var behaviour in go.GetComponentsInChildren<MonoBehaviour>(true)) {
                Engine.behaviours.Remove(behaviour);
            }
        }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name) {
            this.name = name;
            // Every object gets a RectTransform, where Unity gives a plain Transform.
            transform = AddComponent<RectTransform>();
        }

        public Transform transform { get; private set; }

        public GameObject gameObject {
            get { return this; }
        }

        public bool activeSelf {
            get { return active; }
        }

        public bool activeInHierarchy {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) {
            if (active == value) {
                return;
            }
            active = value;
            UpdateBehaviours();
        }

        // Awakes and enables the behaviours below that have become active, stops those that have not.
        internal void UpdateBehaviours() {
            foreach (var behaviour in GetComponentsInChildren<MonoBehaviour>(true)) {
                if (behaviour.gameObject.activeInHierarchy) {
                    Engine.Enable(behaviour);
                } else {
                    Engine.Disable(behaviour);
                }
            }
        }

        public T AddComponent<T>() where T : Component, new() {
            var component = new T();
            component.gameObject = this;
            components.Add(component);
            var behaviour = component as MonoBehaviour;
            if (behaviour != null) {
                Engine.behaviours.Add(behaviour);
                if (activeInHierarchy) {
                    Engine.Enable(behaviour);
                }
            }
            return component;
        }

        public T GetComponent<T>() where T : class {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type) {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy) {
                found.AddRange(components.OfType<T>());
                foreach (var child in transform.children) {
                    found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
                }
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform {
            get { return gameObject.transform; }
        }

        public override string name {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : class {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent {
            get { return parentTransform; }
        }

        public void SetParent(Transform newParent) {
            if (parentTransform != null) {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent != null) {
                newParent.children.Add(this);
            }
            gameObject.UpdateBehaviours();
        }

        public int childCount {
            get { return children.Count; }
        }

        public Transform GetChild(int index) {
            return children[index];
        }

        /// <summary>
        /// Only a direct child with that exact name matches; Unity's Find also takes paths with
        /// slashes.
        /// </summary>
        public Transform Find(string childName) {
            return children.FirstOrDefault(child => child.name == childName);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
