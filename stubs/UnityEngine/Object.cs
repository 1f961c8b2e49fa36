// Stand-in for the Unity engine, not the engine: scene objects and the life cycle that src/ calls,
// run by Player.RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        private bool m_Destroyed;

        public static implicit operator bool(Object inObject)
        {
            return !ReferenceEquals(inObject, null) && !inObject.m_Destroyed;
        }

        /// <summary>
        /// A destroyed object compares equal to null, as in the engine.
        /// </summary>
        public static bool operator ==(Object inA, Object inB)
        {
            bool aLive = inA, bLive = inB;
            return (!aLive && !bLive) || ReferenceEquals(inA, inB);
        }

        public static bool operator !=(Object inA, Object inB)
        {
            return !(inA == inB);
        }

        public override bool Equals(object inOther)
        {
            return base.Equals(inOther);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Destroys a GameObject at once: OnDisable and OnDestroy run, and no callback follows.
        /// </summary>
        public static void Destroy(Object inObject)
        {
            var gameObject = inObject as GameObject;
            // Destroying a component does nothing in this stub, unlike Unity, which removes that
            // component from its GameObject.
            if (!gameObject)
                return;

            foreach (var child in gameObject.transform.m_Children.ToArray())
                Destroy(child.gameObject);

            foreach (var component in gameObject.m_Components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                    behaviour.OnDestroyed();
                component.m_Destroyed = true;
            }
            gameObject.m_Destroyed = true;
        }

        /// <summary>
        /// Clones the component's GameObject, with its components' fields, at the root of the
        /// scene.
        /// </summary>
        public static T Instantiate<T>(T inOriginal) where T : Object
        {
            // Passing a GameObject throws here, and only the original's own components are copied,
            // shallowly. Unity accepts a GameObject, clones its children too and points references
            // inside the copy at the copy.
            var original = (inOriginal as Component).gameObject;
            var clone = new GameObject(original.name + "(Clone)");
            clone.m_ActiveSelf = original.m_ActiveSelf;
            clone.transform.position = original.transform.position;
            T result = null;
            foreach (var component in original.m_Components.Where(c => !(c is Transform)))
            {
                var copy = (Component)component.MemberwiseClone();
                if (copy is MonoBehaviour behaviour)
                    behaviour.ResetLifeCycle();
                clone.Attach(copy);
                if (component == inOriginal)
                    result = copy as T;
            }
            clone.OnHierarchyChanged(false);
            return result;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only MonoBehaviours are searched, so a Transform or any other non-MonoBehaviour type
            // finds nothing here, unlike Unity, which finds objects of any Object type.
            return MonoBehaviour.s_Behaviours.OfType<T>()
                .Where(o => o && (o as Component).gameObject.activeInHierarchy).ToArray();
        }
    }

    public class GameObject : Object
    {
        public string name;
        internal bool m_ActiveSelf = true;
        internal readonly List<Component> m_Components = new List<Component>();

        /// <summary>
        /// Of inComponents only RectTransform is taken: it replaces the object's Transform, as a
        /// UI object has.
        /// </summary>
        public GameObject(string inName, params Type[] inComponents)
        {
            name = inName;
            // Unity adds every component type in the list, not only RectTransform.
            transform = inComponents.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
        }

        public Transform transform { get; }

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                var parent = transform.parent;
                return this && m_ActiveSelf && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool inValue)
        {
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = inValue;
            OnHierarchyChanged(wasActive);
        }

        /// <summary>
        /// Added to an object that is not active, a component's Awake waits for its activation.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            CreateSerializedFields(component);
            Attach(component);
            if (component is MonoBehaviour behaviour)
                behaviour.Activate();
            return component;
        }

        public T GetComponent<T>()
        {
            return m_Components.OfType<T>().FirstOrDefault();
        }

        internal void Attach(Component inComponent)
        {
            inComponent.gameObject = this;
            m_Components.Add(inComponent);
            if (inComponent is MonoBehaviour behaviour)
                MonoBehaviour.s_Behaviours.Add(behaviour);
        }

        internal void OnHierarchyChanged(bool inWasActive)
        {
            bool active = activeInHierarchy;
            if (active == inWasActive)
                return;

            foreach (var behaviour in m_Components.OfType<MonoBehaviour>().ToArray())
            {
                if (active)
                    behaviour.Activate();
                else
                    behaviour.Deactivate();
            }
            foreach (var child in transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf)
                    child.gameObject.OnHierarchyChanged(inWasActive);
            }
        }

        /// <summary>
        /// The engine's loading never leaves a serialized array or event null.
        /// </summary>
        private static void CreateSerializedFields(Component inComponent)
        {
            foreach (var field in inComponent.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.GetValue(inComponent) != null || !(field.IsPublic || field.IsDefined(typeof(SerializeField))))
                    continue;
                if (field.FieldType.IsArray)
                    field.SetValue(inComponent, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                else if (typeof(UnityEventBase).IsAssignableFrom(field.FieldType))
                    field.SetValue(inComponent, Activator.CreateInstance(field.FieldType, true));
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> m_Children = new List<Transform>();

        /// <summary>
        /// There is no local space: position is the world position.
        /// </summary>
        public Vector3 position;

        public Transform parent { get; private set; }

        public void SetParent(Transform inParent)
        {
            SetParent(inParent, true);
        }

        /// <summary>
        /// inWorldPositionStays is ignored, so the position never changes on reparenting; Unity
        /// keeps the world position only when it is true.
        /// </summary>
        public void SetParent(Transform inParent, bool inWorldPositionStays)
        {
            bool wasActive = gameObject.activeInHierarchy;
            parent?.m_Children.Remove(this);
            parent = inParent;
            inParent?.m_Children.Add(this);
            gameObject.OnHierarchyChanged(wasActive);
        }
    }

    public class RectTransform : Transform
    {
    }

    /// <summary>
    /// This Behaviour has no enabled flag, so a component cannot be switched off apart from its
    /// GameObject, as it can in Unity.
    /// </summary>
    public class Behaviour : Component
    {
    }

    /// <summary>
    /// Life-cycle methods are called by name, as the engine calls them.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();

        private bool m_Awoken;
        private bool m_Enabled;
        private bool m_Started;

        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator inRoutine)
        {
            return new Coroutine(this, inRoutine);
        }

        public void StopCoroutine(Coroutine inCoroutine)
        {
            inCoroutine?.Stop();
        }

        internal void ResetLifeCycle()
        {
            m_Awoken = m_Enabled = m_Started = false;
        }

        internal void Activate()
        {
            if (!this || !gameObject.activeInHierarchy)
                return;
            if (!m_Awoken)
            {
                m_Awoken = true;
                Call("Awake");
            }
            if (!m_Enabled && this && gameObject.activeInHierarchy)
            {
                m_Enabled = true;
                Call("OnEnable");
            }
        }

        internal void Deactivate()
        {
            if (!m_Enabled)
                return;
            m_Enabled = false;
            Call("OnDisable");
        }

        internal void OnDestroyed()
        {
            Deactivate();
            if (m_Awoken)
                Call("OnDestroy");
            s_Behaviours.Remove(this);
        }

        /// <summary>
        /// Calls inMethod on every active behaviour, with Start first where it has not run yet.
        /// </summary>
        internal static void Broadcast(string inMethod)
        {
            foreach (var behaviour in s_Behaviours.ToArray())
            {
                if (!behaviour || !behaviour.gameObject.activeInHierarchy)
                    continue;
                if (!behaviour.m_Started)
                {
                    behaviour.m_Started = true;
                    behaviour.Call("Start");
                }
                behaviour.Call(inMethod);
            }
        }

        private void Call(string inMethod)
        {
            for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(inMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (method != null)
                {
                    // An exception from a life-cycle method propagates out of the frame here,
                    // whereas Unity logs it and goes on to the next call.
                    method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Runs to its first yield when started; null resumes it the next frame after Update,
    /// WaitForEndOfFrame at the end of the frame.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        private readonly MonoBehaviour m_Owner;
        private readonly IEnumerator m_Routine;
        private bool m_AtEndOfFrame;
        private int m_Frame;

        internal Coroutine(MonoBehaviour inOwner, IEnumerator inRoutine)
        {
            m_Owner = inOwner;
            m_Routine = inRoutine;
            s_Running.Add(this);
            Step();
        }

        internal void Stop()
        {
            s_Running.Remove(this);
        }

        private void Step()
        {
            m_Frame = Time.frameCount;
            if (m_Routine.MoveNext())
                m_AtEndOfFrame = m_Routine.Current is WaitForEndOfFrame;
            else
                Stop();
        }

        internal static void Resume(bool inEndOfFrame)
        {
            foreach (var coroutine in s_Running.ToArray())
            {
                // A coroutine stops only when its owner is destroyed. Unity also stops a
                // behaviour's coroutines when its GameObject is deactivated.
                if (!coroutine.m_Owner)
                    coroutine.Stop();
                else if (coroutine.m_AtEndOfFrame == inEndOfFrame && (inEndOfFrame || coroutine.m_Frame < Time.frameCount) && s_Running.Contains(coroutine))
                    coroutine.Step();
            }
        }
    }
}
