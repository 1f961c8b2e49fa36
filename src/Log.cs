/*
 * Static logging helpers over Unity's Debug log, at message, warning and error levels. Every
 * method carries Conditional("DEBUG"), so calls are compiled away, arguments included, in code
 * built without the DEBUG symbol. Formatted variants write into one shared StringBuilder, pass it
 * to Unity, and reset its length to zero so the next call starts empty. Errors are prefixed with
 * the current frame number in brackets.
 */
using System.Diagnostics;
using System.Text;

namespace Filament.Debugging
{
    public static class Log
    {
        /// <summary>
        /// Shared by every formatting method. 1024 is only the initial capacity, and the builder
        /// grows as needed.
        /// </summary>
        private static StringBuilder s_CachedStringBuilder = new StringBuilder(1024);

        #region MESSAGING

        /// <summary>
        /// DebuggerHidden and DebuggerStepThrough keep the debugger from stepping into these
        /// wrappers.
        /// </summary>
        [Conditional("DEBUG"), DebuggerHidden, DebuggerStepThrough]
        public static void Msg(string inMessage)
        {
            UnityEngine.Debug.Log(inMessage);
        }

        [Conditional("DEBUG"), DebuggerHidden, DebuggerStepThrough]
        public static void Msg(string inMessage, params object[] inMessageParams)
        { 
            // Follows string.Format rules, so a placeholder index beyond the arguments throws
            // FormatException. The builder itself is passed as the message.
            s_CachedStringBuilder.AppendFormat(inMessage, inMessageParams);
            UnityEngine.Debug.Log(s_CachedStringBuilder);
            // Resetting the length empties the builder but keeps its capacity for the next call.
            s_CachedStringBuilder.Length = 0;
        }

        #endregion

        #region WARNING

        [Conditional("DEBUG"), DebuggerHidden, DebuggerStepThrough]
        public static void Warn(string inMessage)
        {
            UnityEngine.Debug.LogWarning(inMessage);
        }

        [Conditional("DEBUG"), DebuggerHidden, DebuggerStepThrough]
        public static void Warn(string inMessage, UnityEngine.Object inContext)
        {
            UnityEngine.Debug.LogWarning(inMessage, inContext);
        }

        [Conditional("DEBUG"), DebuggerHidden, DebuggerStepThrough]
        public static void Warn(string inMessage, params object[] inMessageParams)
        { 
            s_CachedStringBuilder.AppendFormat(inMessage, inMessageParams);
            UnityEngine.Debug.LogWarning(s_CachedStringBuilder);
            s_CachedStringBuilder.Length = 0;
        }

        #endregion

        #region ERROR

        [Conditional("DEBUG"), DebuggerHidden, DebuggerStepThrough]
        public static void Error(string inMessage)
        { 
            // Example: at frame 120, Error("lost") logs [120] lost.
            s_CachedStringBuilder.Append("[").Append(UnityEngine.Time.frameCount).Append("] ");
            s_CachedStringBuilder.Append(inMessage);
            UnityEngine.Debug.LogError(s_CachedStringBuilder);
            s_CachedStringBuilder.Length = 0;
        }

        [Conditional("DEBUG"), DebuggerHidden, DebuggerStepThrough]
        public static void Error(string inMessage, UnityEngine.Object inContext)
        { 
            s_CachedStringBuilder.Append("[").Append(UnityEngine.Time.frameCount).Append("] ");
            s_CachedStringBuilder.Append(inMessage);
            UnityEngine.Debug.LogError(s_CachedStringBuilder, inContext);
            s_CachedStringBuilder.Length = 0;
        }

        [Conditional("DEBUG"), DebuggerHidden, DebuggerStepThrough]
        public static void Error(string inMessage, params object[] inMessageParams)
        {
            s_CachedStringBuilder.Append("[").Append(UnityEngine.Time.frameCount).Append("] ");
            s_CachedStringBuilder.AppendFormat(inMessage, inMessageParams);
            UnityEngine.Debug.LogError(s_CachedStringBuilder);
            s_CachedStringBuilder.Length = 0;
        }

        #endregion
    }
}
