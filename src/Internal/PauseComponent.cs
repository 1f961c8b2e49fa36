/*
 * Controls game time from the console: pause, single-frame stepping, and a time scale that doubles
 * or halves, driven by buttons and keyboard shortcuts. Pausing saves Time.timeScale into
 * m_TimeScale and sets it to zero. Resuming writes m_TimeScale back, so speed changes made while
 * paused take effect on resume. Every change is pushed to the console's modules through Paused or
 * OnTimeScaleChanged. A step begins a blocking operation on the console, and most handlers return
 * early while one is active. Closing the component always leaves the game unpaused.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Filament.Debugging.Internal
{
    public sealed class PauseComponent : ConsoleComponent
    {
        [SerializeField] private Button m_PauseButton = null;
        [SerializeField] private Text m_PauseButtonText = null;

        [SerializeField] private Button m_StepButton = null;
        [SerializeField] private Text m_TimeScaleText = null;
        [SerializeField] private Button m_AddTimeScaleButton = null;
        [SerializeField] private Button m_SubTimeScaleButton = null;

        /// <summary>
        /// Shown only while paused, and not toggled during a step.
        /// </summary>
        [SerializeField] private Transform m_InputBlocker = null;

        [SerializeField] private KeyCode m_PauseShortcut = KeyCode.F11;
        [SerializeField] private KeyCode m_StepShortcut = KeyCode.F10;

        /// <summary>
        /// Must be held together with the speed and reset keys below; without it those keys do
        /// nothing here.
        /// </summary>
        [SerializeField] private KeyCode m_TimeControlHoldKey = KeyCode.LeftAlt;
        [SerializeField] private KeyCode m_TimeControlSpeedUpKey = KeyCode.M;
        [SerializeField] private KeyCode m_TimeControlSpeedDownKey = KeyCode.N;
        [SerializeField] private KeyCode m_TimeControlResetKey = KeyCode.Alpha0;

        /// <summary>
        /// True while this component has set Time.timeScale to zero.
        /// </summary>
        private bool m_Paused = false;
        private bool m_Stepping = false;
        /// <summary>
        /// Started on the console object, so it is also stopped through the console.
        /// </summary>
        private Coroutine m_StepCoroutine = null;
        /// <summary>
        /// The scale used whenever the game runs. While paused, it is the scale to restore.
        /// </summary>
        private float m_TimeScale = 1f;

        public override bool StartOpen()
        {
            return true;
        }

        private void SetPaused(bool inbPaused)
        {
            // Ignores repeat requests, so a second pause cannot overwrite the saved scale with
            // zero.
            if (m_Paused == inbPaused)
                return;

            m_Paused = inbPaused;

            if (m_Paused)
            {
                m_TimeScale = Time.timeScale;
                Time.timeScale = 0f;
            }
            else
            {
                Time.timeScale = m_TimeScale;
            }

            foreach (IConsoleModule module in m_Console.Modules)
            {
                module.Paused = m_Paused;
            }

            // During a step the pause flips twice within two frames. Skipping the UI update keeps
            // the blocker, step button and label steady.
            if (!m_Stepping)
            {
                m_InputBlocker.gameObject.SetActive(m_Paused);
                m_StepButton.gameObject.SetActive(m_Paused);
                m_PauseButtonText.text = m_Paused ? "Paused" : "Running";
            }
        }

        /// <summary>
        /// Waits for the current frame's end and unpauses, then waits one more frame end and pauses
        /// again, so one frame runs at the saved scale. It then clears the stepping state and ends
        /// the blocking operation begun in OnStepClick.
        /// </summary>
        private System.Collections.IEnumerator StepCoroutine()
        {
            yield return new WaitForEndOfFrame();
            SetPaused(false);

            yield return new WaitForEndOfFrame();
            SetPaused(true);

            m_Stepping = false;
            m_StepCoroutine = null;
            m_Console.EndBlockingOperation();
        }

        /// <summary>
        /// Cancels a step in progress and ends its blocking operation. With no step running it does
        /// nothing, so EndBlockingOperation is never called without a matching begin.
        /// </summary>
        private void StopStepping()
        {
            if (m_StepCoroutine != null)
            {
                m_Console.StopCoroutine(m_StepCoroutine);
                
                m_StepCoroutine = null;
                m_Stepping = false;
                m_Console.EndBlockingOperation();
            }
        }

        private void OnAddTimeScaleClick()
        {
            if (m_Console.IsBlocking)
                return;

            // Doubling stays below 100. From 1 it goes 2, 4, and so on up to 64, and 64 stays
            // because 128 is not below 100.
            if (m_TimeScale * 2f < 100f)
            {
                m_TimeScale = m_TimeScale * 2f;
            }
            
            // While paused only the stored scale changes; the new value applies on resume.
            if (!m_Paused)
            {
                Time.timeScale = m_TimeScale;
            }

            // Whole numbers at 1 and above, three decimals below 1. For example, 64 shows as x64
            // and 0.25 as x0.250.
            string precision = "0";
            if (m_TimeScale < 1f)
                precision = "0.000";

            m_TimeScaleText.text = 'x' + m_TimeScale.ToString(precision);

            // Modules receive Time.timeScale, not m_TimeScale, so while paused they are told 0.
            foreach (IConsoleModule module in m_Console.Modules)
            {
                module.OnTimeScaleChanged(Time.timeScale);
            }
        }

        private void OnSubTimeScaleClick()
        {
            if (m_Console.IsBlocking)
                return;

            // Halving keeps the scale above zero, giving 0.5, 0.25 and so on, limited only by
            // float precision.
            if (m_TimeScale / 2f > 0f)
            {
                m_TimeScale = m_TimeScale / 2f;
            }
            
            if (!m_Paused)
            {
                Time.timeScale = m_TimeScale;
            }

            string precision = "0";
            if (m_TimeScale < 1f)
                precision = "0.000";

            m_TimeScaleText.text = 'x' + m_TimeScale.ToString(precision);

            foreach (IConsoleModule module in m_Console.Modules)
            {
                module.OnTimeScaleChanged(Time.timeScale);
            }
        }

        /// <summary>
        /// Reached from the hold key plus the reset key. It sets the scale back to 1, shown as x1.
        /// </summary>
        private void OnResetTimeScaleClick()
        {
            m_TimeScale = 1f;

            if (!m_Paused)
            {
                Time.timeScale = m_TimeScale;
            }

            string precision = "0";
            if (m_TimeScale < 1f)
                precision = "0.000";

            m_TimeScaleText.text = 'x' + m_TimeScale.ToString(precision);

            foreach (IConsoleModule module in m_Console.Modules)
            {
                module.OnTimeScaleChanged(Time.timeScale);
            }
        }

        private void OnPauseClick()
        {
            if (m_Console.IsBlocking)
                return;

            SetPaused(!m_Paused);
        }

        private void OnStepClick()
        {
            // Steps only from the paused state, and only one step at a time.
            if (m_Console.IsBlocking || !m_Paused)
                return;

            if (!m_Stepping)
            {
                m_Stepping = true;
                m_Console.BeginBlockingOperation();

                // m_Stepping is set before the coroutine starts, so the SetPaused calls inside it
                // skip the UI update.
                m_StepCoroutine = m_Console.StartCoroutine(StepCoroutine());
            }
        }

        public override void Initialize(DebugConsole inConsole)
        {
            base.Initialize(inConsole);

            m_PauseButton.onClick.AddListener(OnPauseClick);
            m_StepButton.onClick.AddListener(OnStepClick);

            m_AddTimeScaleButton.onClick.AddListener(OnAddTimeScaleClick);
            m_SubTimeScaleButton.onClick.AddListener(OnSubTimeScaleClick);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Picks up Time.timeScale changes made by other code while running, so the label and
            // modules follow them. Skipped while paused, because the live scale is then 0.
            if (!m_Paused && m_TimeScale != Time.timeScale)
            {
                m_TimeScale = Time.timeScale;

                string precision = "0";
                if (m_TimeScale < 1f)
                    precision = "0.000";

                m_TimeScaleText.text = 'x' + m_TimeScale.ToString(precision);

                foreach (IConsoleModule module in m_Console.Modules)
                {
                    module.OnTimeScaleChanged(Time.timeScale);
                }
            }
        }

        public override void OnCheckKeyboard()
        {
            base.OnCheckKeyboard();

            // Pause wins over step when both keys go down in the same frame.
            if (Input.GetKeyDown(m_PauseShortcut))
            {
                OnPauseClick();
            }
            else if (Input.GetKeyDown(m_StepShortcut))
            {
                OnStepClick();
            }

            // While the hold key is down, reset beats slower and slower beats faster, so at most
            // one change happens per frame.
            if(Input.GetKey(m_TimeControlHoldKey))
            {
                if (Input.GetKeyDown(m_TimeControlResetKey))
                {
                    OnResetTimeScaleClick();
                }
                else if (Input.GetKeyDown(m_TimeControlSpeedDownKey))
                {
                    OnSubTimeScaleClick();
                }
                else if (Input.GetKeyDown(m_TimeControlSpeedUpKey))
                {
                    OnAddTimeScaleClick();
                }
            }
        }

        protected override void OnClose()
        {
            base.OnClose();

            // Stops stepping first, so m_Stepping is false before SetPaused(false) runs its UI
            // update.
            StopStepping();
            SetPaused(false);

            // Hidden explicitly because SetPaused returns early when the game is already running,
            // which would leave these untouched.
            m_InputBlocker.gameObject.SetActive(false);
            m_StepButton.gameObject.SetActive(false);
        }

    }
}
