// Stand-in for Unity's GameObject (engine object model: components, active flags, tags, layers, Find).
using System;
using System.Collections.Generic;
using StubEngine;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal string tagValue = "Untagged";
        internal SceneData rootScene;
        internal bool dying;

        /// <summary>
        /// Any int is kept in this stub, while Unity accepts only layers 0 to 31 and rejects other
        /// values.
        /// </summary>
        public int layer;

        public GameObject(string name) : this(name, false)
        {
        }

        /// <summary>
        /// A detached object belongs to no scene until it is parented or placed.
        /// </summary>
        internal GameObject(string name, bool detached)
        {
            this.name = name;
            Transform t = new Transform();
            t.go = this;
            components.Add(t);
            if (!detached)
            {
                SceneData scene = SceneManager.SceneForNewObjects;
                if (scene != null)
                {
                    rootScene = scene;
                    scene.roots.Add(this);
                }
                Lifecycle.ObjectCreated(this);
            }
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public bool activeSelf => activeSelfFlag;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentT)
                {
                    if (!t.go.activeSelfFlag)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public string tag
        {
            get => tagValue;
            // Any string is stored in this stub, while Unity throws when the tag is not defined in
            // the project's tag list.
            set => tagValue = value;
        }

        public bool CompareTag(string tag)
        {
            return tagValue == tag;
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            bool now = activeInHierarchy;
            if (was && !now)
            {
                Lifecycle.DeactivateTree(this);
            }
            else if (!was && now)
            {
                Lifecycle.ActivateTree(this);
            }
        }

        internal void MoveToScene(SceneData scene)
        {
            if (rootScene != null)
            {
                rootScene.roots.Remove(this);
            }
            rootScene = scene;
            if (scene != null)
            {
                scene.roots.Add(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return transform;
            }
            if (typeof(RectTransform).IsAssignableFrom(componentType))
            {
                if (transform is RectTransform existing)
                {
                    return existing;
                }
                RectTransform rt = (RectTransform)Activator.CreateInstance(componentType, true);
                transform.ReplaceWith(rt);
                return rt;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            Lifecycle.ComponentAdded(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour b)
            {
                Lifecycle.Register(b);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> results = new List<T>();
            Collect(transform, includeInactive, results, true);
            return results.Count > 0 ? results[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> results = new List<T>();
            Collect(transform, includeInactive, results, false);
            return results.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            GetComponentsInChildren(false, results);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            Collect(transform, includeInactive, results, false);
        }

        // Depth-first, the object itself first; inactive objects (and so their subtrees) are skipped unless asked.
        private static bool Collect<T>(Transform t, bool includeInactive, List<T> results, bool firstOnly)
        {
            if (!includeInactive && !t.go.activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in t.go.components)
            {
                if (c is T item)
                {
                    results.Add(item);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in t.children)
            {
                if (Collect(child, includeInactive, results, firstOnly))
                {
                    return true;
                }
            }
            return false;
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            T[] found = GetComponentsInParent<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> results = new List<T>();
            for (Transform t = transform; t != null; t = t.parentT)
            {
                if (!includeInactive && !t.go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in t.go.components)
                {
                    if (c is T item)
                    {
                        results.Add(item);
                    }
                }
            }
            return results.ToArray();
        }

        /// <summary>
        /// Active objects only. A name, or a path "a/b"; a leading "/" means the first name is a root.
        /// </summary>
        public static GameObject Find(string name)
        {
            bool rootOnly = name.StartsWith("/", StringComparison.Ordinal);
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in SceneManager.AllSceneObjects())
            {
                if (go.name == parts[parts.Length - 1] && go.activeInHierarchy && PathMatches(go.transform, parts, rootOnly))
                {
                    return go;
                }
            }
            return null;
        }

        private static bool PathMatches(Transform t, string[] parts, bool rootOnly)
        {
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.go.name != parts[i])
                {
                    return false;
                }
                t = t.parentT;
            }
            return !rootOnly || t == null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined only gives null in this stub, while Unity throws for a tag
            // that is not defined.
            foreach (GameObject go in SceneManager.AllSceneObjects())
            {
                if (go.tagValue == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
