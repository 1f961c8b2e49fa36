/*
 * Root MonoBehaviour of the in-game debug console, kept only in debug builds. On Awake it creates
 * the shared DebugData once, starts a one-second framerate counter, initializes and closes the
 * main panel, and parses commands. Each frame, Update ticks the counter, toggles the panel on the
 * summon key, and forwards keyboard checks to the panel tree, plus updates while the panel is
 * open. Static methods register modules and debug objects into the shared DebugData and do nothing
 * until it exists. Current points at the enabled instance.
 */
using System.Collections.Generic;
using Filament.Debugging.Internal;
using JetBrains.Annotations;
using UnityEngine;

namespace Filament.Debugging
{
    public sealed class DebugConsole : MonoBehaviour
    {
        #region STATIC INTERFACE

        [UsedImplicitly]
        public static DebugConsole Current { get; private set; }

        /// <summary>
        /// Static and created only once, so registered modules and debug objects survive this
        /// component being destroyed and recreated.
        /// </summary>
        [UsedImplicitly]
        internal static DebugData Data { get; private set; }

        #endregion

        [UsedImplicitly]
        public HashSet<IConsoleModule> Modules => Data?.Modules;

        [UsedImplicitly]
        public HashSet<IConsoleDebugObject> DebugObjects => Data?.DebugObjects;

        /// <summary>
        /// True while any blocking operation begun through BeginBlockingOperation has not yet been
        /// ended. TogglePanel refuses to act meanwhile.
        /// </summary>
        [UsedImplicitly]
        public bool IsBlocking => Data.IsBlocking;

        [UsedImplicitly]
        public Transform VisibleGroup => m_VisibleGroup;

        /// <summary>
        /// Each call must be paired with EndBlockingOperation, as the data keeps a count rather
        /// than a flag.
        /// </summary>
        [UsedImplicitly]
        public void BeginBlockingOperation()
        {
            Data.BeginBlockingOperation();
        }

        [UsedImplicitly]
        public void EndBlockingOperation()
        {
            Data.EndBlockingOperation();
        }

        #region INSPECTOR

        [SerializeField]
        private KeyCode m_SummonShortcut = KeyCode.BackQuote;

        [SerializeField]
        private Transform m_VisibleGroup;

        [SerializeField]
        private MainPanelComponent m_MainPanel;

        [SerializeField]
        private GameObject m_Root;

        #endregion

        [UsedImplicitly]
        public FramerateCounter.Entry FrameStats { get; private set; }

        private FramerateCounter m_FramerateCounter;

        private void Awake()
        {
            // Outside debug builds the whole console is removed: m_Root if it is set, else this
            // object.
            if (!Debug.isDebugBuild)
            {
                Destroy(m_Root == null ? gameObject : m_Root);
                return;
            }

            if (Data == null)
                Data = new DebugData();

            m_VisibleGroup.gameObject.SetActive(true);

            // History of one entry. UpdateStats receives a new entry about once a second.
            m_FramerateCounter = new FramerateCounter(1);
            m_FramerateCounter.OnNewEntry = UpdateStats;
            // Seeds FrameStats with zeros so readers have a value before the first second elapses.
            var entry = new FramerateCounter.Entry {AvgMillisecs = 0f, FramesPerSecond = 0};
            UpdateStats(ref entry);
            
            // On mobile platforms, Escape replaces the configured shortcut.
            if (Application.isMobilePlatform)
                m_SummonShortcut = KeyCode.Escape;
            
            m_MainPanel.Initialize(this);
            // A forced close, so the panel ends up closed whatever its previous IsOpen state.
            m_MainPanel.Close(true);

            if (m_Root)
                m_Root.SetActive(false);

            Command.Parse();
        }

        private void OnEnable()
        {
            Current = this;
        }

        private void OnDisable()
        {
            if (Current == this)
                Current = null;
        }

        private void OnDestroy()
        {
            if (m_MainPanel)
                m_MainPanel.Shutdown();
        }

        private void Update()
        {
            m_FramerateCounter.Tick();
            
            if (Input.GetKeyDown(m_SummonShortcut))
                TogglePanel();
            
            // Keyboard checks reach the panel even while it is closed. Updates reach it only while
            // it is open.
            m_MainPanel.OnCheckKeyboard();
            if (m_MainPanel.IsOpen)
                m_MainPanel.OnUpdate();
        }

        /// <summary>
        /// Called from inside FramerateCounter.Tick in Update whenever a new entry is ready.
        /// </summary>
        private void UpdateStats(ref FramerateCounter.Entry inEntry)
        {
            FrameStats = inEntry;
            if (m_MainPanel.IsOpen)
                m_MainPanel.OnStatRefresh();
        }

        [UsedImplicitly]
        public void TogglePanel()
        {
            if (IsBlocking)
                return;
            // m_Root is flipped by its own active state, and the panel by its IsOpen state.
            if (m_Root)
                m_Root.SetActive(!m_Root.activeSelf);
            m_MainPanel.ToggleOpen();
        }

        #region STATIC INTERFACE

        /// <summary>
        /// Registration is a set add, so registering the same module twice keeps one copy. Before
        /// any DebugConsole has woken in a debug build, Data is null and the call is ignored.
        /// </summary>
        public static void RegisterModule(IConsoleModule inModule)
        {
            if (Data == null)
                return;
            
            Data.Modules.Add(inModule);
        }

        public static void DeregisterModule(IConsoleModule inModule)
        {
            if (Data == null)
                return;
            
            Data.Modules.Remove(inModule);
        }

        public static void RegisterDebugObject(IConsoleDebugObject inObject)
        {
            if (Data == null)
                return;
            
            Data.DebugObjects.Add(inObject);
        }

        public static void DeregisterDebugObject(IConsoleDebugObject inObject)
        {
            if (Data == null)
                return;
            
            Data.DebugObjects.Remove(inObject);
        }

        #endregion
    }
}
