/*
 * Keeps a static table that maps alias names to command strings, and defines three methods marked
 * with the Command attribute. One sets Application.targetFrameRate, and the other two add or
 * remove aliases through the same public helpers any caller can use. GetAlias is the lookup side
 * of the table.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Scripting;

namespace Filament.Debugging.Internal
{
    public static class DefaultCommands
    {
        #region Alias
        /// <summary>
        /// Static, so every caller shares it. Keys are alias names and values are the command text
        /// they stand for.
        /// </summary>
        private static Dictionary<string, string> s_Aliases = new Dictionary<string, string>();

        public static bool GetAlias(string inAlias, out string outCommand)
        {
            // Returns false and leaves outCommand null when no alias is registered for inAlias.
            return s_Aliases.TryGetValue(inAlias, out outCommand);
        }

        /// <summary>
        /// Overwrites any command already stored under the same alias. A null alias throws, as it
        /// does for any Dictionary key.
        /// </summary>
        public static void CreateAlias(string inAlias, string inCommand)
        {
            s_Aliases[inAlias] = inCommand;
        }

        /// <summary>
        /// Removing an alias that is not registered does nothing.
        /// </summary>
        public static void ClearAlias(string inAlias)
        {
            s_Aliases.Remove(inAlias);
        }
        #endregion // Alias

        #region Framerate
        /// <summary>
        /// The default of -1 gives the frame rate back to the platform default. Preserve keeps
        /// Unity's code stripping from removing these private methods.
        /// </summary>
        [Command("framerate", "Sets the desired framerate")]
        [Preserve]
        private static void SetFramerate(int framerate = -1)
        {
            Application.targetFrameRate = framerate;
        }
        #endregion // Framerate

        #region Alias
        [Command("alias", "Sets an alias for the given command")]
        [Preserve]
        private static void SetAlias(string alias, string command)
        {
            CreateAlias(alias, command);
        }

        [Command("unalias", "Clears the alias.")]
        [Preserve]
        private static void UnsetAlias(string alias)
        {
            ClearAlias(alias);
        }
        #endregion // Alias
    }
}
