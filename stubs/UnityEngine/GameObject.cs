// A plain stand-in for the Unity engine, not the engine: a GameObject and the scene that holds it.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private static readonly List<GameObject> scene = new List<GameObject>();
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            scene.Add(this);
        }

        public Transform transform { get; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>The first active GameObject in the scene with this tag, or null.</summary>
        public static GameObject FindWithTag(string tag)
        {
            return scene.FirstOrDefault(gameObject => gameObject.activeSelf && gameObject.tag == tag);
        }

        /// <summary>
        /// Calls the named method, public or not, on each component, as the engine calls Start,
        /// Update and OnDrawGizmos and the editor calls context-menu items. Inactive objects get
        /// no message.
        /// </summary>
        public void SendMessage(string methodName)
        {
            if (!activeSelf) return;
            foreach (Component component in components)
            {
                MethodInfo method = component.GetType().GetMethod(methodName,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, System.Type.EmptyTypes);
                method?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }

        internal GameObject Clone()
        {
            GameObject copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component component in components.Where(component => component != transform))
                copy.components.Add(component.CopyTo(copy));
            foreach (Transform child in transform)
                child.gameObject.Clone().transform.SetParent(copy.transform, false);
            return copy;
        }

        internal void RemoveFromScene()
        {
            scene.Remove(this);
            foreach (Transform child in transform)
                child.gameObject.RemoveFromScene();
        }
    }
}
