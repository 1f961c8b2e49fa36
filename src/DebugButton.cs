/*
 * Runs a fixed console command string when the attached UI Button is clicked, logging it as if
 * typed. The string goes through CommandComponent.GetCommand, so quoting and alias expansion work
 * as in the console input. The parsed arguments are then passed to the matching Command.
 */
using System.Collections.Generic;
using Filament.Debugging.Internal;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Filament.Debugging
{
    [RequireComponent(typeof(Button)), UsedImplicitly]
    public class DebugButton : MonoBehaviour
    {
        [SerializeField]
        public string m_Command;
        
        /// <summary>
        /// Reused between clicks. GetCommand clears and refills it.
        /// </summary>
        private List<string> m_CachedArgs;
        private Button m_Button;

        private void Awake()
        {
            m_Button = GetComponent<Button>();
            m_Button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            Debug.Log("> " + m_Command);
            var alias = CommandComponent.GetCommand(m_Command, ref m_CachedArgs);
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
    }
}
