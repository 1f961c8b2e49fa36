/*
 * Drives the console's extended panel: a row of buttons that open other console components, plus
 * screenshot capture. Initialize builds a tab list for the log, scenes, objectives and shortcuts
 * components. It wires each tab button so a click closes the other tabs and toggles its own, which
 * keeps those panels mutually exclusive. The stats button toggles its component independently.
 * Screenshots start from their button or from a key, F6 by default, and run as a coroutine that
 * hides an optional CanvasGroup around the capture. Opening and closing the panel shows or hides
 * m_Group.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Filament.Debugging.Internal
{
    public sealed class ExtendedPanelComponent : ConsoleComponent
    {
        [SerializeField] private Transform m_Group = null;

        [SerializeField] private Button m_LogButton = null;
        [SerializeField] private Button m_StatsButton = null;
        [SerializeField] private Button m_ScenesButton = null;
        [SerializeField] private Button m_ShortcutsButton = null;
        [SerializeField] private Button m_ScreenshotButton = null;
        [SerializeField] private Button m_ObjectivesButton = null;
        /// <summary>
        /// Checked with GetKeyDown, so holding the key down starts only one capture.
        /// </summary>
        [SerializeField] private KeyCode m_ScreenshotShortcut = KeyCode.F6;

        /// <summary>
        /// Optional. When assigned, its alpha is zeroed during a capture so the console overlay is
        /// left out of the image.
        /// </summary>
        [SerializeField] private CanvasGroup m_HideForScreenshot = null;

        /// <summary>
        /// Built in Initialize. Its order sets the order in which a click handler hides and toggles
        /// the tabs.
        /// </summary>
        private Tab[] m_Tabs;

        /// <summary>
        /// Non-generic base, so tabs over different component types can share one array.
        /// </summary>
        private abstract class Tab
        {
            abstract public Button button { get; }

            abstract public void Hide();
            abstract public void Toggle();
        }

        private class Tab<T> : Tab where T : ConsoleComponent
        {
            public override Button button
            {
                get { return m_Button; }
            }

            public Tab(T component, Button button)
            {
                m_Component = component;
                m_Button = button;
            }

            override public void Hide()
            {
                // Closes only a component that exists and is open, so hiding an already closed tab
                // cannot reopen it through the toggle.
                if (m_Component && m_Component.IsOpen)
                    m_Component.ToggleOpen();
            }

            override public void Toggle()
            {
                // Skips the toggle when the component lookup returned nothing.
                if(m_Component)
                    m_Component.ToggleOpen();
            }
            
            protected T m_Component;
            protected Button m_Button;
        }

        /// <summary>
        /// The component is looked up once, when the tab is built. A component missing at that
        /// moment stays missing for this tab.
        /// </summary>
        private Tab<T> GetTab<T>(Button button) where T : ConsoleComponent
        {
            return new Tab<T>(GetConsoleComponent<T>(), button);
        }

        public override bool StartOpen()
        {
            return true;
        }

        private void OnLogClick()
        {
            GetConsoleComponent<LogComponent>().ToggleOpen();

            HideConsoleComponent<ScenesComponent>();
            HideConsoleComponent<ShortcutsComponent>();
            HideConsoleComponent<ObjectivesComponent>();
        }

        private void OnStatsClick()
        {
            GetConsoleComponent<StatsComponent>().ToggleOpen();
        }

        private void OnScenesClick()
        {
            GetConsoleComponent<ScenesComponent>().ToggleOpen();

            HideConsoleComponent<LogComponent>();
            HideConsoleComponent<ShortcutsComponent>();
            HideConsoleComponent<ObjectivesComponent>();
        }

        private void OnObjectivesClick()
        {
            GetConsoleComponent<ObjectivesComponent>().ToggleOpen();

            HideConsoleComponent<LogComponent>();
            HideConsoleComponent<ShortcutsComponent>();
            HideConsoleComponent<ScenesComponent>();
        }

        private void OnPythonClick()
        {
        }

        private void OnShortcutsClick()
        {
            GetConsoleComponent<ShortcutsComponent>().ToggleOpen();

            HideConsoleComponent<LogComponent>();
            HideConsoleComponent<ScenesComponent>();
            HideConsoleComponent<ObjectivesComponent>();
        }

        /// <summary>
        /// Same close-only-if-open rule as Tab.Hide, but the component is fetched at call time.
        /// </summary>
        private void HideConsoleComponent<T>() where T : ConsoleComponent
        {
            T component = GetConsoleComponent<T>();
            if(component != null && component.IsOpen)
                component.ToggleOpen();
        }

        public override void Initialize(DebugConsole inConsole)
        {
            base.Initialize(inConsole);

            m_Tabs = new Tab[] {
                GetTab<LogComponent>(m_LogButton),
                GetTab<ScenesComponent>(m_ScenesButton),
                GetTab<ObjectivesComponent>(m_ObjectivesButton),
                GetTab<ShortcutsComponent>(m_ShortcutsButton),
                };

            foreach (Tab tab in m_Tabs)
            {
                // Each foreach iteration's lambda captures its own tab variable, so every listener
                // compares against the tab it was added for.
                tab.button.onClick.AddListener(() =>
                {
                    // Walks every tab: the clicked one toggles and each other one is closed.
                    // Clicking an open tab therefore closes everything, and clicking a closed tab
                    // leaves it as the only one open.
                    foreach (Tab otherTab in m_Tabs)
                    {
                        if (otherTab != tab)
                            otherTab.Hide();
                        else
                            tab.Toggle();
                    }
                });
            }

            // Stats is outside the tab list, so it can stay open alongside whichever tab is
            // showing.
            m_StatsButton.onClick.AddListener(OnStatsClick);

            m_ScreenshotButton.onClick.AddListener(() =>
            {
                StartCoroutine(TakeScreenshot());
            });
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Each press starts its own capture coroutine; presses are not merged.
            if (Input.GetKeyDown(m_ScreenshotShortcut))
            {
                StartCoroutine(TakeScreenshot());
            }
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            m_Group.gameObject.SetActive(true);
        }

        protected override void OnClose()
        {
            base.OnClose();
            m_Group.gameObject.SetActive(false);
        }

        /// <summary>
        /// Writes into a Screenshots folder under the working directory, creating the folder first.
        /// The file name is the local time formatted to the second.
        /// </summary>
        private void PerformScreenshot()
        {
            if(!Directory.Exists("Screenshots"))
            {
                Directory.CreateDirectory("Screenshots");
            }

            string path = "Screenshots/" + GetDateTimeString() + ".png";

            // Exceptions from the capture call are caught and discarded, so a failed capture still
            // lets the coroutine restore the overlay.
            try
            {
                ScreenCapture.CaptureScreenshot(path);
            }
            catch (Exception)
            {
            }
        }

        private IEnumerator TakeScreenshot()
        {
            // Zeroing alpha hides the overlay without deactivating its objects, so their state and
            // layout stay as they were.
            if (m_HideForScreenshot != null)
            {
                m_HideForScreenshot.alpha = 0f;
            }

            // Lets the frame in which the alpha was zeroed finish before the capture is queued.
            yield return new WaitForEndOfFrame();

            PerformScreenshot();

            // The capture is only queued and taken at the end of the next frame, so the overlay
            // stays hidden until then.
            yield return new WaitForEndOfFrame();

            if (m_HideForScreenshot != null)
            {
                m_HideForScreenshot.alpha = 1f;
            }
        }

        private string GetDateTimeString()
        {
            DateTime now = DateTime.Now;
            // Year-month-day, then an underscore, then a 24-hour time, all separated by hyphens,
            // so no colons reach the file name.
            return now.ToString("yyyy-MM-dd_HH-mm-ss");
        }
    }
}
