/*
 * Runs the demo as a console program. It builds the scene, then turns each line of standard input
 * into typed text, key presses, a click or a wait, runs frames, and prints what changed on screen.
 * Run maps a line onto Player calls and UI events, Click fires a named Button or Toggle, and Wait
 * paces frames in real time. Print keeps the last output in two static fields across lines, so
 * only differences are written.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The host: builds the scene, then runs frames from standard input, one line a frame, and
    /// prints what changed on screen.
    /// </summary>
    public static class Program
    {
        private const string k_Usage = "Lines: type TEXT | key K [K ...] | click NAME | mouse X Y | wait S | an empty line";

        private static readonly Dictionary<Text, (string, Color)> s_Shown = new Dictionary<Text, (string, Color)>();
        private static Player.DrawnLabel[] s_Drawn;

        public static void Main()
        {
            ConsoleScene.Build();
            System.Console.WriteLine(k_Usage);
            string line;
            // ReadLine returns null at the end of input, which ends the program. Print runs after
            // every line, even one that ran no frame.
            while ((line = System.Console.ReadLine()) != null)
            {
                Run(line);
                Print();
            }
        }

        /// <summary>
        /// Gives one line of input to the scene and runs its frames.
        /// </summary>
        public static void Run(string inLine)
        {
            // Only the first space splits the line, so "type help framerate" gives "type" and
            // "help framerate". A lone word leaves rest empty.
            var parts = inLine.Trim().Split(' ', 2);
            string rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts[0])
            {
                case "type":
                    var field = ConsoleScene.Find<InputField>("Field");
                    if (field == null)
                    {
                        System.Console.WriteLine("Field is not shown");
                        break;
                    }
                    field.text = rest;
                    // Return is pressed before onEndEdit is raised, so a handler that checks Input
                    // sees Return both at that moment and in the frame that follows.
                    Player.PressKey(KeyCode.Return);
                    field.onEndEdit.Invoke(field.text);
                    break;
                case "key":
                    foreach (var name in rest.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                    {
                        // Names are matched case by case against KeyCode; for example, "key
                        // BackQuote" presses the summon key. All valid keys go down in the same
                        // frame, and an unknown name is reported and skipped.
                        if (Enum.TryParse(name, out KeyCode key))
                            Player.PressKey(key);
                        else
                            System.Console.WriteLine("No key " + name);
                    }
                    break;
                case "click":
                    Click(rest);
                    break;
                case "mouse":
                    // Fewer than two numbers, or text that is not a number, throws here, and
                    // nothing catches it.
                    var point = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(float.Parse).ToArray();
                    Player.Click(new Vector2(point[0], point[1]));
                    break;
                case "wait":
                    // Wait runs its own frames, so it returns without the single frame below. A
                    // wait of zero runs no frame at all.
                    Wait(float.Parse(rest));
                    return;
                case "":
                    break;
                default:
                    // An unknown command prints the usage and runs no frame.
                    System.Console.WriteLine(k_Usage);
                    return;
            }
            Player.RunFrame();
        }

        private static void Click(string inName)
        {
            var button = ConsoleScene.Find<Button>(inName);
            var toggle = ConsoleScene.Find<Toggle>(inName);
            // When a Button and a Toggle share a name, the Button wins.
            if (button != null)
            {
                button.onClick.Invoke();
            }
            else if (toggle != null)
            {
                toggle.isOn = !toggle.isOn;
                toggle.onValueChanged.Invoke(toggle.isOn);
            }
            else
            {
                System.Console.WriteLine(inName + " is not shown");
            }
        }

        /// <summary>
        /// Runs frames for inSeconds, paced at the target frame rate, else 60 a second.
        /// </summary>
        private static void Wait(float inSeconds)
        {
            var clock = Stopwatch.StartNew();
            for (double next = 0; next < inSeconds * 1000.0;)
            {
                Player.RunFrame();
                // Each frame's due time counts from the start, not from the last frame, so a late
                // frame is caught up by skipping the sleep. At 60 a second, frames are due at
                // 16.7, 33.3, 50 ms and so on, and "wait 0.5" runs about 30 frames.
                next += 1000.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
                int sleep = (int)(next - clock.Elapsed.TotalMilliseconds);
                if (sleep > 0)
                    Thread.Sleep(sleep);
            }
        }

        /// <summary>
        /// Prints every shown Text that was hidden or whose text or colour changed, and the GUI
        /// labels where they differ from the last ones printed.
        /// </summary>
        private static void Print()
        {
            var texts = UnityEngine.Object.FindObjectsOfType<Text>();
            // Texts that are hidden or destroyed are forgotten, so each prints again when it is
            // shown again.
            foreach (var hidden in s_Shown.Keys.Except(texts).ToArray())
                s_Shown.Remove(hidden);
            foreach (var text in texts)
            {
                var shown = (text.text, text.color);
                // Tuple equality compares both the string and the Color, so a change of colour
                // alone reprints the line.
                if (s_Shown.TryGetValue(text, out var last) && last.Equals(shown))
                    continue;
                s_Shown[text] = shown;
                System.Console.WriteLine(text.gameObject.name + ": " + text.text + Tint(text.color));
            }

            // SequenceEqual compares the label records by value, so identical labels redrawn each
            // frame print nothing, while any change reprints the whole list.
            if (s_Drawn != null && s_Drawn.SequenceEqual(Player.Labels))
                return;
            // The list is copied because Player clears its own list at the start of every frame.
            s_Drawn = Player.Labels.ToArray();
            if (s_Drawn.Length == 0)
                System.Console.WriteLine("GUI: none drawn");
            foreach (var label in s_Drawn)
                System.Console.WriteLine("GUI " + label.Area + ": " + label.Text + Tint(label.Color));
        }

        private static string Tint(Color inColor)
        {
            return inColor.Equals(Color.white) ? string.Empty : " (" + inColor + ")";
        }
    }
}
