// Stand-in for the game engine's object model: objects, game objects, components, behaviours and
// transforms, with the lifecycle messages that the project's scripts rely on. Written from those
// callers; not the engine's own code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b)
        {
            var aNull = ReferenceEquals(a, null) || a.destroyed;
            var bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => ReferenceEquals(this, other) || other == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// Gives the name alone here, while Unity's ToString gives the name followed by the
        /// object's type name in parentheses.
        /// </summary>
        public override string ToString() => name;

        /// <summary>Destroyed at the end of the frame; a game object takes its children with it.</summary>
        public static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null)) EngineHost.QueueDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Here a child object makes its whole root survive scene loads, while Unity accepts
            // only root objects and, for any other, logs a warning and leaves the object in its
            // scene.
            if (go != null) go.transform.root.gameObject.sceneHandle = SceneManager.DontDestroyOnLoadHandle;
        }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object =>
            FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);

        /// <summary>
        /// Only components are searched, so asking for GameObject or any other non-component type
        /// finds nothing here, while Unity's FindObjectsOfType also returns game objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            EngineHost.LiveObjects.SelectMany(go => go.components).OfType<T>()
                .Where(c => !(c as Component).destroyed && (includeInactive || (c as Component).gameObject.activeInHierarchy)).ToArray();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal int sceneHandle;
        bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            sceneHandle = SceneManager.HandleForNewObjects;
            var transformType = types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform);
            EngineHost.Register(this);
            AddComponent(transformType);
            foreach (var type in types)
                if (type != transformType && !typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(transform.root.gameObject.sceneHandle);

        public void SetActive(bool value)
        {
            if (active == value) return;
            var was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) EngineHost.ActiveChanged(this, activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var needed in require.types)
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            var component = (Component)Activator.CreateInstance(type, true);
            component.attachedTo = this;
            components.Add(component);
            EngineHost.ComponentAdded(component);
            return component;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        static void Collect<T>(Transform node, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !node.gameObject.activeInHierarchy) return;
            found.AddRange(node.gameObject.GetComponents<T>());
            foreach (var child in node.children) Collect(child, includeInactive, found);
        }

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInParent<T>()
        {
            for (var node = transform; node != null; node = node.parent)
            {
                var found = node.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public bool CompareTag(string value) => tag == value;
    }

    public class Component : Object
    {
        internal GameObject attachedTo;
        internal bool awoken;

        public GameObject gameObject => attachedTo;
        public Transform transform => attachedTo.transform;
        public override string name { get => attachedTo.name; set => attachedTo.name = value; }
        public string tag { get => attachedTo.tag; set => attachedTo.tag = value; }
        public T GetComponent<T>() => attachedTo.GetComponent<T>();
        public Component GetComponent(Type type) => attachedTo.GetComponent(type);
        public T[] GetComponents<T>() => attachedTo.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => attachedTo.GetComponentInChildren<T>(includeInactive);
        public T GetComponentInChildren<T>() => attachedTo.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => attachedTo.GetComponentsInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => attachedTo.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => attachedTo.GetComponentInParent<T>();
        public bool CompareTag(string value) => attachedTo.tag == value;
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool enableCalled, started;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                EngineHost.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => isEnabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopAllCoroutines() => EngineHost.StopCoroutines(this);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal float resumeAt;
        internal Coroutine waitingFor;
        internal int steppedFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
        internal void Stop() { done = true; stack.Clear(); }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentNode;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentNode; set => SetParent(value, true); }
        public Transform root => parentNode == null ? this : parentNode.root;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var was = gameObject.activeInHierarchy;
            Vector3 worldPosition = position, scale = lossyScale;
            var worldRotation = rotation;
            if (parentNode != null) parentNode.children.Remove(this);
            parentNode = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                var parentScale = newParent != null ? newParent.lossyScale : Vector3.one;
                localScale = new Vector3(scale.x / parentScale.x, scale.y / parentScale.y, scale.z / parentScale.z);
            }
            if (was != gameObject.activeInHierarchy) EngineHost.ActiveChanged(gameObject, !was);
        }

        public Vector3 position
        {
            get => parentNode == null ? localPosition : parentNode.TransformPoint(localPosition);
            set => localPosition = parentNode == null ? value : parentNode.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentNode == null ? localRotation : parentNode.rotation * localRotation;
            set => localRotation = parentNode == null ? value : Quaternion.Inverse(parentNode.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentNode == null ? localScale : Vector3.Scale(parentNode.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 point)
        {
            var inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentNode == null ? inParent : parentNode.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var inParent = parentNode == null ? point : parentNode.InverseTransformPoint(point);
            var local = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        /// <summary>Moves along the transform's own axes.</summary>
        public void Translate(Vector3 translation) => position += rotation * translation;

        /// <summary>
        /// A fixed all-zero matrix, unlike Unity, which gives the matrix built from the position,
        /// rotation and scale of this transform and its parents.
        /// </summary>
        public Matrix4x4 localToWorldMatrix => default;
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, offsetMin, offsetMax, anchoredPosition, sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type[] types;
        public RequireComponent(Type type) { types = new[] { type }; }
        public RequireComponent(Type type, Type type2) { types = new[] { type, type2 }; }
    }

    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// These inspector attributes discard their arguments, while Unity keeps them in public fields
    /// such as header, tooltip, min, max, minLines and maxLines.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MinAttribute : Attribute { public MinAttribute(float min) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, SubsystemRegistration }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        /// <summary>
        /// The load type is ignored here, while Unity keeps it in the attribute's loadType
        /// property, which decides when the method runs.
        /// </summary>
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { }
    }
}
