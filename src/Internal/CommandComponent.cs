/*
 * Console panel that reads a typed command line, parses it into a command name and arguments, and
 * runs the matching Command. Submission comes from the submit button or from Return ending the
 * edit, after which the input is cleared and refocused. The static GetCommand parser is shared
 * with DebugButton and expands aliases before returning.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Filament.Debugging.Internal
{
    public sealed class CommandComponent : ConsoleComponent
    {
        /// <summary>
        /// Matches a space only when an even number of quote characters follows it to the end, that
        /// is, spaces outside quoted text. For say "hello world" 3 the split is say, "hello world"
        /// and 3.
        /// </summary>
        private static readonly Regex SPLIT_REGEX = new Regex(" (?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");

        [SerializeField]
        private InputField m_InputField;
        
        [SerializeField]
        private Button m_SubmitButton;
        
        /// <summary>
        /// Reused between submissions. GetCommand clears and refills it.
        /// </summary>
        private List<string> m_CachedArgs;

        public override void Initialize(DebugConsole inConsole)
        {
            base.Initialize(inConsole);

            m_InputField.onEndEdit.AddListener(OnEndEdit);
            m_SubmitButton.onClick.AddListener(OnSubmitCommand);
        }

        [UsedImplicitly]
        public override bool StartOpen()
        {
            return true;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            m_InputField.Select();
        }

        protected override void OnClose()
        {
            base.OnClose();
        }

        private void OnSubmitCommand()
        {
            // Submissions are ignored while the panel is closed.
            if (!IsOpen) return;

            ExecuteCommand();

            m_InputField.text = string.Empty;
            m_InputField.ActivateInputField();
            m_InputField.Select();
        }

        private void ExecuteCommand()
        {
            Debug.Log("> " + m_InputField.text);
            var alias = GetCommand(m_InputField.text, ref m_CachedArgs);
            if (alias != null)
            {
                var cmd = Command.GetCommand(alias);
                if (cmd != null)
                {
                    cmd.Execute(m_CachedArgs);
                }
                else
                {
                    Debug.LogWarning("[Command] Command with alias " + alias + " does not exist.");
                }
            }
        }

        private void OnEndEdit(string inFinal)
        {
            // onEndEdit also fires when focus is lost, so only a Return pressed this frame
            // executes the command.
            if (Input.GetKeyDown(KeyCode.Return))
            {
                StartCoroutine(ExecuteCoroutine());
            }
        }

        private IEnumerator ExecuteCoroutine()
        {
            OnSubmitCommand();
            yield break;
        }

        /// <summary>
        /// Returns the lowercased command name, or null for empty input, and fills ioArgs with the
        /// other tokens with quotes removed. inExpanded holds the aliases already expanded.
        /// </summary>
        public static string GetCommand(string inText, ref List<string> ioArgs, HashSet<string> inExpanded = null)
        {
            // The list is cleared even when no command results, so callers never see arguments
            // left from the previous parse.
            if (ioArgs == null)
                ioArgs = new List<string>();
            else
                ioArgs.Clear();

            if (string.IsNullOrEmpty(inText))
                return null;

            var split = SPLIT_REGEX.Split(inText);
            if (split.Length < 1)
                return null;

            // The first token with quotes removed is the alias candidate. Lookup uses it as typed,
            // and only the returned name is lowercased.
            string alias = split[0].Replace("\"", string.Empty);
            // An alias is expanded and the line is parsed again, so aliases may chain. An alias
            // met again in the same chain is not expanded again, so a cycle ends there.
            if (inExpanded == null)
                inExpanded = new HashSet<string>();
            // Example: if alias tp maps to teleport, then tp 1 2 is rebuilt as teleport 1 2 and
            // parsed again.
            if (inExpanded.Add(alias) && DefaultCommands.GetAlias(alias, out string aliasedCommand))
            {
                var sb = new StringBuilder();
                sb.Append(aliasedCommand);
                for (int i = 1; i < split.Length; ++i)
                    sb.Append(" ").Append(split[i]);
                return GetCommand(sb.ToString(), ref ioArgs, inExpanded);
            }

            // The remaining tokens lose their quote characters, so "hello world" becomes one
            // argument, hello world.
            for (int i = 1; i < split.Length; ++i)
                ioArgs.Add(split[i].Replace("\"", string.Empty));

            return alias.ToLowerInvariant();
        }
    }
}
