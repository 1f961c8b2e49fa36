using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Scripting;

namespace Filament.Debugging.Internal
{
    public static class DefaultCommands
    {
        #region Alias
        private static Dictionary<string, string> s_Aliases = new Dictionary<string, string>();

        public static bool GetAlias(string inCommand, out string outCommand)
        {
            // Returns false and leaves outCommand null when no alias is registered for inCommand.
            return s_Aliases.TryGetValue(inCommand, out outCommand);
        }

        public static void CreateAlias(string inCommand, string inAlias)
        {
            // Overwrites any existing mapping for the same key instead of throwing on a duplicate.
            s_Aliases[inCommand] = inAlias;
        }

        public static void ClearAlias(string inCommand)
        {
            // Removing a key that is not present is a no-op.
            s_Aliases.Remove(inCommand);
        }
        #endregion // Alias

        #region Framerate
        [Command("framerate", "Sets the desired framerate")]
        [Preserve]
        private static void SetFramerate(int framerate = -1)
        {
            // Unity treats -1 as the platform default frame rate, so calling the command with no
            // argument restores the default.
            Application.targetFrameRate = framerate;
        }
        #endregion // Framerate

        #region Alias
        [Command("alias", "Sets an alias for the given command")]
        [Preserve]
        private static void SetAlias(string alias, string command)
        {
            // The alias name is the dictionary key, so GetAlias looks up by alias and yields the
            // command.
            CreateAlias(alias, command);
        }

        [Command("unalias", "Clears the alias.")]
        [Preserve]
        private static void SetAlias(string alias)
        {
            ClearAlias(alias);
        }
        #endregion // Alias
    }
}
