// Stand-in for the Unity engine, not the engine: the frame loop, input, time, logging and drawing
// that src/ calls, with the calls a host makes in Player.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.IO.Hashing;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// The host's side: it presses keys, clicks, runs frames and reads what was drawn.
    /// </summary>
    public static class Player
    {
        public sealed record DrawnLabel(Rect Area, string Text, Color Color);

        private static readonly List<DrawnLabel> s_Labels = new List<DrawnLabel>();
        private static Vector2? s_Click;

        /// <summary>
        /// The GUI labels drawn in the last frame.
        /// </summary>
        public static IReadOnlyList<DrawnLabel> Labels => s_Labels;

        /// <summary>
        /// The key is down, and held, in the next frame.
        /// </summary>
        public static void PressKey(KeyCode inKey)
        {
            Input.s_Down.Add(inKey);
        }

        /// <summary>
        /// A mouse click at this GUI point, delivered to OnGUI in the next frame.
        /// </summary>
        public static void Click(Vector2 inPosition)
        {
            s_Click = inPosition;
        }

        public static void RunFrame()
        {
            s_Labels.Clear();
            MonoBehaviour.Broadcast("Update");
            Coroutine.Resume(false);
            MonoBehaviour.Broadcast("LateUpdate");
            Event.current = s_Click.HasValue
                ? new Event { type = EventType.MouseDown, mousePosition = s_Click.Value }
                : new Event { type = EventType.Repaint };
            MonoBehaviour.Broadcast("OnGUI");
            ScreenCapture.WriteQueued();
            Coroutine.Resume(true);
            Time.frameCount++;
            Input.s_Down.Clear();
            s_Click = null;
        }

        internal static void Draw(Rect inArea, string inText, Color inColor)
        {
            s_Labels.Add(new DrawnLabel(inArea, inText, inColor));
        }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode inKey)
        {
            return s_Down.Contains(inKey);
        }

        public static bool GetKey(KeyCode inKey)
        {
            return s_Down.Contains(inKey);
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;

        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        public static int width => 1280;

        public static int height => 720;
    }

    public static class Application
    {
        public delegate void LogCallback(string inCondition, string inStackTrace, LogType inType);

        public static event LogCallback logMessageReceived;

        public static int targetFrameRate = -1;

        public static bool isMobilePlatform => false;

        internal static void Report(string inCondition, string inStackTrace, LogType inType)
        {
            logMessageReceived?.Invoke(inCondition, inStackTrace, inType);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// A host sets this false to run as a release build.
        /// </summary>
        public static bool isDebugBuild = true;

        public static void Log(object inMessage, Object inContext = null)
        {
            Write(inMessage, LogType.Log);
        }

        public static void LogWarning(object inMessage, Object inContext = null)
        {
            Write(inMessage, LogType.Warning);
        }

        public static void LogError(object inMessage, Object inContext = null)
        {
            Write(inMessage, LogType.Error);
        }

        public static void LogFormat(string inFormat, params object[] inArgs)
        {
            Write(string.Format(inFormat, inArgs), LogType.Log);
        }

        public static void LogException(Exception inException)
        {
            var cause = inException.GetBaseException();
            Write(cause.GetType().Name + ": " + cause.Message, LogType.Exception, inException.ToString());
        }

        /// <summary>
        /// Without a stack trace of its own, the message gets its caller's.
        /// </summary>
        private static void Write(object inMessage, LogType inType, string inStackTrace = null)
        {
            inStackTrace ??= new System.Diagnostics.StackTrace(2).ToString();
            string condition = inMessage?.ToString() ?? "Null";
            Console.WriteLine("[" + inType + "] " + condition);
            Application.Report(condition, inStackTrace, inType);
        }
    }

    public static class GUI
    {
        public static void Label(Rect inPosition, string inText, GUIStyle inStyle)
        {
            Player.Draw(inPosition, inText, inStyle.normal.textColor);
        }
    }

    public sealed class Event
    {
        public static Event current { get; internal set; }

        public EventType type;
        public Vector2 mousePosition;
    }

    public static class ScreenCapture
    {
        private static readonly List<string> s_Queued = new List<string>();

        /// <summary>
        /// As the engine does, the capture is queued and taken once the next frame is drawn.
        /// </summary>
        public static void CaptureScreenshot(string inFileName)
        {
            s_Queued.Add(inFileName);
        }

        /// <summary>
        /// The renderer is not rebuilt: each queued capture is a blank PNG of the screen's size.
        /// </summary>
        internal static void WriteQueued()
        {
            foreach (var fileName in s_Queued)
                Write(fileName);
            s_Queued.Clear();
        }

        private static void Write(string inFileName)
        {
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Fastest, true))
            {
                // Each row is a filter byte and black RGB pixels.
                var row = new byte[1 + Screen.width * 3];
                for (int y = 0; y < Screen.height; y++)
                    zlib.Write(row);
            }

            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, Screen.width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), Screen.height);
            header[8] = 8; // bits per channel
            header[9] = 2; // RGB

            using var file = File.Create(inFileName);
            file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WriteChunk(file, "IHDR", header);
            WriteChunk(file, "IDAT", pixels.ToArray());
            WriteChunk(file, "IEND", Array.Empty<byte>());
        }

        private static void WriteChunk(Stream inFile, string inType, byte[] inData)
        {
            var chunk = new byte[4 + inData.Length];
            Encoding.ASCII.GetBytes(inType, chunk);
            inData.CopyTo(chunk, 4);

            var number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, inData.Length);
            inFile.Write(number);
            inFile.Write(chunk);
            BinaryPrimitives.WriteUInt32BigEndian(number, Crc32.HashToUInt32(chunk));
            inFile.Write(number);
        }
    }
}
