/*
 * Builds the demo scene in code and returns its three roots: the console, whose components get
 * their serialized fields filled by name through reflection; a game's debug screen of buttons, a
 * toggle, a counter and an overlay; and a game root with a module and a labelled crate. The
 * console and the screen are built inactive and switched on only after their fields are set, so
 * their components wake fully wired. Make creates and parents objects, Group adds a titled tab
 * group, and Set writes a field by name. The object names given here are the ones Find later looks
 * up, so they are also the names a host types.
 */
using System.Linq;
using System.Reflection;
using Filament.Debugging;
using Filament.Debugging.Internal;
using Robo;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The host's part: builds the console as its prefab would be loaded, a game's debug screen
    /// beside it, and what a game hands the console. Every object is named after its part.
    /// </summary>
    public static class ConsoleScene
    {
        /// <summary>
        /// Returns the roots of all it built, so that a host can destroy the scene again.
        /// </summary>
        public static GameObject[] Build()
        {
            // Inactive until all is wired, so that Awake finds its fields set.
            var console = new GameObject("Console");
            console.SetActive(false);
            // Canvas, Panel and Tabs nest in that order, and they become the groups of the
            // console, the main panel and the extended panel, so each panel's objects sit under
            // the one above it.
            var canvas = Make("Canvas", console);
            var panel = Make("Panel", canvas);
            var tabs = Make("Tabs", panel);

            // Every console component shares the single Console object rather than its group; it
            // learns of its on-screen objects only through the fields set below.
            var debugConsole = console.AddComponent<DebugConsole>();
            var mainPanel = console.AddComponent<MainPanelComponent>();
            var extendedPanel = console.AddComponent<ExtendedPanelComponent>();
            var command = console.AddComponent<CommandComponent>();
            var frameStats = console.AddComponent<FrameStatsComponent>();
            var pause = console.AddComponent<PauseComponent>();
            var debugObjects = console.AddComponent<DebugObjectComponent>();
            var log = console.AddComponent<LogComponent>();
            var stats = console.AddComponent<StatsComponent>();

            Set(debugConsole, "m_SummonShortcut", KeyCode.BackQuote);
            Set(debugConsole, "m_VisibleGroup", canvas.transform);
            Set(debugConsole, "m_MainPanel", mainPanel);
            Set(mainPanel, "m_Group", panel.transform);
            // The extended panel is one of the main panel's children. Its own children are set
            // further down, once the tab groups exist.
            Set(mainPanel, "m_ChildComponents", new ConsoleComponent[] { extendedPanel, command, frameStats, pause, debugObjects });

            Set(extendedPanel, "m_Group", tabs.transform);
            // For each tab name, a Button named after the tab goes into m_<Tab>Button under Tabs.
            // For example, "Log" puts a button named Log into m_LogButton, and Log is also the
            // name a host clicks.
            foreach (var tab in new[] { "Log", "Stats", "Scenes", "Shortcuts", "Screenshot", "Objectives" })
            {
                Set(extendedPanel, "m_" + tab + "Button", Make<Button>(tab, tabs));
            }
            // The CanvasGroup sits on the canvas itself, so it covers the whole visible group, not
            // only the tabs.
            Set(extendedPanel, "m_HideForScreenshot", canvas.AddComponent<CanvasGroup>());
            var logGroup = Make("LogGroup", tabs);
            Set(log, "m_Group", logGroup.transform);
            Set(log, "m_LogText", Make<Text>("LogText", logGroup));
            var statsGroup = Make("StatsGroup", tabs);
            Set(stats, "m_Group", statsGroup.transform);
            Set(stats, "m_KeyText", Make<Text>("StatKeys", statsGroup));
            Set(stats, "m_ValueText", Make<Text>("StatValues", statsGroup));
            // Log and Stats are wired by hand because they need Text fields, while the other three
            // need only a titled group, which Group builds. This array's order is the order the
            // extended panel is given its children.
            var panels = new ConsoleComponent[]
            {
                log, stats, Group<ScenesComponent>("Scenes", console, tabs),
                Group<ShortcutsComponent>("Shortcuts", console, tabs), Group<ObjectivesComponent>("Objectives", console, tabs)
            };
            Set(extendedPanel, "m_ChildComponents", panels);

            Set(command, "m_InputField", Make<InputField>("Field", panel));
            Set(command, "m_SubmitButton", Make<Button>("Submit", panel));
            Set(frameStats, "m_FPSText", Make<Text>("FPS", panel));
            Set(frameStats, "m_AvgMSText", Make<Text>("MS", panel));
            Set(frameStats, "m_MemoryText", Make<Text>("Memory", panel));

            Set(pause, "m_PauseButton", Make<Button>("Pause", panel));
            // The pause and time-scale texts get starting text here, so they show something before
            // anything else sets them.
            var pauseText = Make<Text>("PauseText", panel);
            pauseText.text = "Running";
            Set(pause, "m_PauseButtonText", pauseText);
            Set(pause, "m_StepButton", Make<Button>("Step", panel));
            var timeScale = Make<Text>("TimeScale", panel);
            timeScale.text = "x1";
            Set(pause, "m_TimeScaleText", timeScale);
            Set(pause, "m_AddTimeScaleButton", Make<Button>("+", panel));
            Set(pause, "m_SubTimeScaleButton", Make<Button>("-", panel));
            Set(pause, "m_InputBlocker", Make("Blocker", panel).transform);

            // LabelGroup is the only object here built with a RectTransform, so it is parented
            // directly rather than through Make.
            var labelGroup = new GameObject("LabelGroup", typeof(RectTransform));
            labelGroup.transform.SetParent(panel.transform);
            Set(debugObjects, "m_Group", labelGroup.transform);
            // The label prefab is a child of Console, not of the panel, so it is active whenever
            // the console is and can be found like any shown Text.
            Set(debugObjects, "m_TextPrefab", Make<Text>("Label", console));
            // The prefab's wired call: nothing else opens the labels.
            Make<Button>("Labels", panel).onClick.AddListener(debugObjects.ToggleOpen);
            console.SetActive(true);

            var screen = new GameObject("DebugScreen");
            // The debug screen also stays inactive while m_Command, m_CommandName and the
            // counter's buttons are set, so its components wake with them.
            screen.SetActive(false);
            Make<Button>("Summon", screen).gameObject.AddComponent<SummonConsoleButton>();
            Make<Button>("Help", screen).gameObject.AddComponent<DebugButton>().m_Command = "help framerate";
            // "godmode" is the same name that the Command attribute on GameModule.GodMode
            // declares.
            Make<Toggle>("GodMode", screen).gameObject.AddComponent<DebugToggle>().m_CommandName = "godmode";
            var counter = Make<DebugCounterButtons>("Counter", screen);
            Set(counter, "m_Minus", Make<Button>("Minus", screen));
            Set(counter, "m_Plus", Make<Button>("Plus", screen));
            Set(counter, "m_Display", Make<Text>("Count", screen));
            // Logging with a [Game] prefix is the game's only reaction to a counter change.
            counter.OnChange.AddListener(inValue => Debug.Log("[Game] counter: " + inValue));
            Make<MinimalDebugConsole>("Overlay", screen);
            screen.SetActive(true);

            // The game root is active from the start, so GameModule's OnEnable registers it with
            // the console as soon as it is added. The console is already active by then.
            var game = new GameObject("Game");
            game.AddComponent<GameModule>();
            var crate = Make("Crate", game);
            // The position is set before Crate is added, so it is in place when Crate registers in
            // OnEnable.
            crate.transform.position = new Vector3(320f, 240f, 0f);
            crate.AddComponent<Crate>();

            // Everything Build makes lies under one of these three roots, so destroying them
            // removes it all.
            return new[] { console, screen, game };
        }

        /// <summary>
        /// The shown component of type T on the object named inName, or null.
        /// </summary>
        public static T Find<T>(string inName) where T : Component
        {
            // FindObjectsOfType leaves out objects in an inactive hierarchy, so a control on a
            // hidden tab gives null. When two shown objects share a name, the first one found is
            // returned.
            return Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.name == inName);
        }

        private static GameObject Make(string inName, GameObject inParent)
        {
            var gameObject = new GameObject(inName);
            // Make never creates a root: every object it builds has a parent.
            gameObject.transform.SetParent(inParent.transform);
            return gameObject;
        }

        private static T Make<T>(string inName, GameObject inParent) where T : Component, new()
        {
            return Make(inName, inParent).AddComponent<T>();
        }

        /// <summary>
        /// A panel component on inOwner that shows a group of its own, with a title, under
        /// inParent.
        /// </summary>
        private static T Group<T>(string inName, GameObject inOwner, GameObject inParent) where T : ConsoleComponent, new()
        {
            // The component goes on inOwner while its group goes under inParent. For example,
            // Group<ScenesComponent>("Scenes", console, tabs) makes ScenesGroup under Tabs, with a
            // Text named ScenesTitle that reads "Scenes".
            var component = inOwner.AddComponent<T>();
            var group = Make(inName + "Group", inParent);
            Make<Text>(inName + "Title", group).text = inName;
            Set(component, "m_Group", group.transform);
            return component;
        }

        /// <summary>
        /// Sets a serialized field by its name, as the engine's loading does.
        /// </summary>
        private static void Set(object inTarget, string inField, object inValue)
        {
            // Names are checked only at run time. A field that is private to a base class is not
            // found, because GetField sees private fields only where the runtime type declares
            // them. A name that is not found makes GetField return null, so SetValue throws a
            // NullReferenceException. A value of the wrong type makes SetValue throw as well.
            inTarget.GetType().GetField(inField, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(inTarget, inValue);
        }
    }

    /// <summary>
    /// A game's system as the console sees it: it reports stats, and is told of pause and time
    /// scale.
    /// </summary>
    public sealed class GameModule : MonoBehaviour, IConsoleModule
    {
        private bool m_Paused;

        public bool Paused
        {
            get { return m_Paused; }
            // Every set is logged, even one that repeats the current value.
            set
            {
                m_Paused = value;
                Debug.Log("[Game] paused: " + value);
            }
        }

        private void OnEnable()
        {
            // Registration follows the enabled state: OnEnable registers and OnDisable
            // deregisters, so re-enabling registers the module again.
            DebugConsole.RegisterModule(this);
        }

        private void OnDisable()
        {
            DebugConsole.DeregisterModule(this);
        }

        public void ReportStats(ConsoleStats ioStats)
        {
            // "enemies" is a fixed 5, and the time scale is read at report time, so it follows
            // Time.timeScale.
            ioStats.Set("frame", Time.frameCount);
            ioStats.Add("enemies", 5);
            ioStats.Add("time scale", Time.timeScale);
        }

        public void OnTimeScaleChanged(float inNewTimeScale)
        {
            Debug.Log("[Game] time scale: " + inNewTimeScale);
        }

        /// <summary>
        /// GodMode is private and static, so whatever finds this command must search non-public
        /// static methods.
        /// </summary>
        [Command("godmode", "Turns god mode on or off")]
        private static void GodMode(bool on)
        {
            Debug.Log("[Game] god mode: " + (on ? "on" : "off"));
        }
    }

    /// <summary>
    /// A game object with a label of its own.
    /// </summary>
    public sealed class Crate : MonoBehaviour, IConsoleDebugObject
    {
        private void OnEnable()
        {
            DebugConsole.RegisterDebugObject(this);
        }

        private void OnDisable()
        {
            DebugConsole.DeregisterDebugObject(this);
        }

        public void RenderDebugText(ConsoleDebugRenderer inRenderer)
        {
            // Each call passes the crate's own GameObject, giving it the text "wooden", a health
            // value fixed at 100 and the colour yellow.
            inRenderer.AddText(gameObject, "wooden");
            inRenderer.AddValue(gameObject, "health", 100);
            inRenderer.SetColor(gameObject, Color.yellow);
        }
    }
}
