/*
 * Base for nodes of the console panel tree. Each component holds serialized children and forwards
 * Initialize, Shutdown and keyboard checks to all of them. OnUpdate and OnStatRefresh reach only
 * the children that are open. Opening affects only the component itself, while closing first
 * closes every descendant. Subclasses hook OnOpen and OnClose and may read m_Console, which
 * Initialize sets and Shutdown clears.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Filament.Debugging.Internal
{
    public abstract class ConsoleComponent : MonoBehaviour
    {
        [SerializeField]
        protected ConsoleComponent[] m_ChildComponents;
        
        protected DebugConsole m_Console;
        
        [UsedImplicitly]
        public T GetConsoleComponent<T>() where T : ConsoleComponent
        {
            for (int i = 0; i < m_ChildComponents.Length; ++i)
            {
                var result = m_ChildComponents[i] as T;
                if (result != null)
                    return result;
            }

            return null;
        }

        public bool IsOpen { get; private set; }
        
        [UsedImplicitly]
        public virtual bool StartOpen()
        {
            return false;
        }
        
        [UsedImplicitly]
        public virtual void Initialize(DebugConsole inConsole)
        {
            m_Console = inConsole;
            Close(true);
            
            for (int i = 0; i < m_ChildComponents.Length; ++i)
            {
                m_ChildComponents[i].Initialize(inConsole);
            }
        }

        [UsedImplicitly]
        public virtual void Shutdown()
        {
            for (int i = 0; i < m_ChildComponents.Length; ++i)
            {
                // Destroyed children are skipped by Unity's null check.
                if (m_ChildComponents[i])
                    m_ChildComponents[i].Shutdown();
            }

            m_Console = null;
        }

        [UsedImplicitly]
        public virtual void OnUpdate()
        {
            for (int i = 0; i < m_ChildComponents.Length; ++i)
            {
                if (m_ChildComponents[i].IsOpen)
                    m_ChildComponents[i].OnUpdate();
            }
        }

        [UsedImplicitly]
        public virtual void OnStatRefresh()
        {
            for (int i = 0; i < m_ChildComponents.Length; ++i)
            {
                if (m_ChildComponents[i].IsOpen)
                    m_ChildComponents[i].OnStatRefresh();
            }
        }

        [UsedImplicitly]
        public virtual void OnCheckKeyboard()
        {
            for (int i = 0; i < m_ChildComponents.Length; ++i)
            {
                m_ChildComponents[i].OnCheckKeyboard();
            }
        }

        [UsedImplicitly]
        public void Open(bool inbForce = false)
        {
            if (!inbForce && IsOpen)
                return;
            
            IsOpen = true;

            OnOpen();
        }

        [UsedImplicitly]
        public void Close(bool inbForce = false)
        {
            // Let's do children first.
            for (int i = 0; i < m_ChildComponents.Length; ++i)
            {
                // Children are closed even if this component is already closed, so the subtree
                // ends up closed either way.
                m_ChildComponents[i].Close(inbForce);
            }
            
            if (!inbForce && !IsOpen)
                return;
            
            IsOpen = false;
            
            OnClose();
        }

        [UsedImplicitly]
        public void ToggleOpen()
        {
            if (!IsOpen)
                Open();
            else
                Close();
        }

        protected virtual void OnOpen()
        {
            
        }

        protected virtual void OnClose()
        {
            
        }
    }
}
