/*
 * Marks static methods as console commands and turns lists of string arguments into reflected
 * calls. The static Parse scans every loaded assembly once and hands each static method to
 * ParseMethod. ParseMethod registers each accepted command under its lowercase alias in s_Commands
 * and in s_SortedCommands, which is then sorted by Name. Each instance's own Parse and ParseParams
 * record the method, a type code and cached default per parameter, and the Parameters text that
 * help prints. Execute converts strings with GenerateArgs and invokes the method, so the static
 * Parse must run before GetCommand or help can find anything.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Scripting;

namespace Filament.Debugging
{
    /// <summary>
    /// Console command.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class Command : Attribute, IComparable<Command>
    {
        #region Types

        /// <summary>
        /// Type code per parameter, chosen in ParseParams and used by GenerateArgs to pick how a
        /// string is converted; only these five parameter types are accepted.
        /// </summary>
        private enum ArgType
        {
            Int,
            Float,
            Bool,
            String,
            Enum
        }

        #endregion // Types

        #region Fields

        /// <summary>
        /// Guards the one-time assembly scan in the static Parse; it is taken with TryEnter, so a
        /// second caller never blocks on it.
        /// </summary>
        static readonly object s_ParseLock = new object();
        /// <summary>
        /// Set only after a complete scan and sort, so later Parse calls return at once.
        /// </summary>
        private static bool s_Initialized = false;
        /// <summary>
        /// Registered commands keyed by Alias, the lowercase form of Name; keys compare
        /// case-sensitively, so GetCommand("Help") finds nothing while GetCommand("help") does.
        /// </summary>
        static Dictionary<string, Command> s_Commands = new Dictionary<string, Command>();
        /// <summary>
        /// Same commands as s_Commands, put in CompareTo order (by Name) once Parse sorts them;
        /// help lists from this.
        /// </summary>
        static List<Command> s_SortedCommands = new List<Command>();

        private MethodInfo m_Method = null;
        /// <summary>
        /// Cached default per parameter, null where there is none; stays null for parameterless
        /// methods, which GenerateArgs relies on.
        /// </summary>
        private object[] m_DefaultArgs = null;
        private ArgType[] m_ArgTypeIDs = null;
        /// <summary>
        /// Holds the enum Type only at enum positions, since Enum.Parse needs it; other slots stay
        /// null.
        /// </summary>
        private Type[] m_ArgTypeObjs = null;

        #endregion // Fields

        #region Attributes

        /// <summary>
        /// Name of the command.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Alias of the command.
        /// </summary>
        public string Alias { get; private set; }

        /// <summary>
        /// Help information describing the command.
        /// </summary>
        public string Help { get; private set; }

        /// <summary>
        /// Parameter string.
        /// </summary>
        public string Parameters { get; private set; }

        /// <summary>
        /// Command constructor.
        /// </summary>
        public Command(string inName, string inHelp = null)
        {
            Name = inName;
            // The alias is the registry key and what help prints, so inName must not be null.
            Alias = inName.ToLowerInvariant();
            Help = inHelp;
        }

        /// <summary>
        /// Parses a method as a command.
        /// </summary>
        private bool Parse(MethodInfo inMethod)
        {
            // Instance methods are rejected, since Execute invokes with a null target.
            if (!inMethod.IsStatic)
            {
                return false;
            }

            // Stored before ParseParams because that method reads m_Method rather than its
            // argument.
            m_Method = inMethod;

            if (!ParseParams(inMethod))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parses a method's parameters as command arguments.
        /// </summary>
        private bool ParseParams(MethodInfo inMethod)
        {
            ParameterInfo[] parameters = m_Method.GetParameters();
            int paramsCount = parameters.Length;

            // No arguments: Parameters is empty, so help prints no bracket part, and the argument
            // caches stay null.
            if (paramsCount == 0)
            {
                Parameters = string.Empty;
                return true;
            }

            m_DefaultArgs = new object[paramsCount];
            m_ArgTypeIDs = new ArgType[paramsCount];
            m_ArgTypeObjs = new Type[paramsCount];

            StringBuilder paramString = new StringBuilder();
            paramString.Append("[");

            for (int i = 0; i < paramsCount; ++i)
            {
                ParameterInfo param = parameters[i];
                if (i > 0)
                {
                    paramString.Append(", ");
                }

                paramString.Append(param.Name).Append(':');

                Type type = param.ParameterType;

                // Any type outside these branches rejects the whole method, so it is never
                // registered.
                if (type == typeof(int))
                {
                    m_ArgTypeIDs[i] = ArgType.Int;
                    paramString.Append("int");
                }
                else if (type == typeof(float))
                {
                    m_ArgTypeIDs[i] = ArgType.Float;
                    paramString.Append("float");
                }
                else if (type == typeof(string))
                {
                    m_ArgTypeIDs[i] = ArgType.String;
                    paramString.Append("string");
                }
                else if (type == typeof(bool))
                {
                    m_ArgTypeIDs[i] = ArgType.Bool;
                    paramString.Append("bool");
                }
                else if (type.IsEnum)
                {
                    m_ArgTypeIDs[i] = ArgType.Enum;
                    m_ArgTypeObjs[i] = type;
                    paramString.Append(type.Name);
                }
                else
                {
                    // Skip, this method is unusable
                    return false;
                }

                // Check if argument has any default value
                // Cache it!
                if (param.DefaultValue == System.DBNull.Value)
                {
                    // No default
                    m_DefaultArgs[i] = null;
                }
                else if (param.DefaultValue != null)
                {
                    m_DefaultArgs[i] = param.DefaultValue;
                    if (m_ArgTypeIDs[i] == ArgType.String)
                    {
                        // Surround strings with quotation marks
                        paramString.Append("=\"").Append((string)param.DefaultValue).Append('"');
                    }
                    else
                    {
                        paramString.Append("=").Append(param.DefaultValue);
                    }
                }
                else
                {
                    // A default of null, such as string s = null, prints as "=null"; help's own
                    // parameter shows "[command:string=null]".
                    m_DefaultArgs[i] = null;
                    paramString.Append("=null");
                }
            }

            paramString.Append("]");

            // For Spawn(string name, int count = 3) the text is "[name:string, count:int=3]".
            Parameters = paramString.ToString();
            return true;
        }

        /// <summary>
        /// Executes the command with the given arguments.
        /// </summary>
        public void Execute(List<string> inArgs)
        {
            // Conversion and invocation failures are both logged rather than thrown, so a bad
            // command line leaves the console running.
            try
            {
                object[] args = GenerateArgs(inArgs);
                m_Method.Invoke(null, args);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Generates an argument list from string arguments.
        /// </summary>
        private object[] GenerateArgs(List<string> inArgs)
        {
            // Returning null lets Invoke call a parameterless method.
            if (m_DefaultArgs == null || m_DefaultArgs.Length == 0)
            {
                return null;
            }

            // Cloned so values written for one call never overwrite the cached defaults.
            object[] args = (object[])m_DefaultArgs.Clone();

            // Only the first min(parameters, strings) positions are converted: with two parameters
            // and one string the second keeps its default, and extra strings are ignored.
            for (int i = 0; i < args.Length && i < inArgs.Count; ++i)
            {
                ArgType argType = m_ArgTypeIDs[i];
                switch (argType)
                {
                    case ArgType.Int:
                        {
                            int val;
                            // A failed parse yields 0, not the default: "abc" for an int parameter
                            // with default 5 passes 0.
                            Int32.TryParse(inArgs[i], out val);
                            args[i] = val;
                            break;
                        }
                    case ArgType.Float:
                        {
                            float val;
                            // The invariant culture makes a dot the decimal point on every system.
                            Single.TryParse(inArgs[i], NumberStyles.Float, CultureInfo.InvariantCulture, out val);
                            args[i] = val;
                            break;
                        }
                    case ArgType.String:
                        {
                            string val = inArgs[i];
                            if (val == null)
                            {
                                val = string.Empty;
                            }
                            args[i] = val;
                            break;
                        }
                    case ArgType.Bool:
                        {
                            bool val;
                            // Only "true" or "false" in any letter case parse; anything else, such
                            // as "1", becomes false.
                            Boolean.TryParse(inArgs[i], out val);
                            args[i] = val;
                            break;
                        }
                    case ArgType.Enum:
                        {
                            try
                            {
                                // Case-insensitive, so "red" matches a member named Red; when
                                // parsing fails the catch leaves the cached default in place.
                                object val = Enum.Parse(m_ArgTypeObjs[i], inArgs[i], true);
                                args[i] = val;
                            }
                            catch
                            {
                                /* Ignore */
                            }
                            break;
                        }
                }
            }
            return args;
        }

        #endregion // Attributes

        #region IComparable

        /// <summary>
        /// Comparison to another command.
        /// </summary>
        public int CompareTo(Command other)
        {
            // Orders by Name with the current culture's string comparison, not by the alias help
            // prints.
            return Name.CompareTo(other.Name);
        }

        #endregion IComparable

        #region Parsing

        /// <summary>
        /// Parses all command methods.
        /// </summary>
        static public void Parse()
        {
            // If another thread holds the lock it is mid-scan, and this call returns at once
            // without waiting for that scan to finish.
            if (!Monitor.TryEnter(s_ParseLock))
            {
                // Locked, skip
                return;
            }

            // The lock is held at this point, so this early return has to release it itself.
            if (s_Initialized)
            {
                Monitor.Exit(s_ParseLock);
                return;
            }

            try
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (var type in assembly.GetTypes())
                    {
                        // Static methods of every visibility are examined, so private commands
                        // such as HelpCommand register too.
                        foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                        {
                            ParseMethod(method);
                        }
                    }
                }

                // Sorting happens once, after all assemblies, giving help its name order.
                s_SortedCommands.Sort();

                s_Initialized = true;
            }
            finally
            {
                // Releases the lock even when the scan throws; s_Initialized then stays false, so
                // a later call scans again.
                Monitor.Exit(s_ParseLock);
            }
        }

        /// <summary>
        /// Returns the given command.
        /// </summary>
        static public Command GetCommand(string inName)
        {
            Command cmd;
            // Returns null for an unknown or differently cased name.
            s_Commands.TryGetValue(inName, out cmd);
            return cmd;
        }

        /// <summary>
        /// Parses a method as a Command.
        /// </summary>
        static private void ParseMethod(MethodInfo inMethod)
        {
            var command = (Command)Attribute.GetCustomAttribute(inMethod, typeof(Command));
            if (command != null)
            {
                // When two methods share an alias, the first one reached in scan order keeps it
                // and later ones are skipped.
                if (s_Commands.ContainsKey(command.Alias))
                {
                    return;
                }

                // A method whose Parse fails, being non-static or having an unsupported parameter,
                // is left out of both collections.
                if (command.Parse(inMethod))
                {
                    s_Commands.Add(command.Alias, command);
                    s_SortedCommands.Add(command);
                }
            }
        }

        #endregion // Parsing

        #region Commands

        /// <summary>
        /// Preserve keeps Unity's code stripping from removing this method, which is reached only
        /// by reflection.
        /// </summary>
        [Command("help", "Displays help information for a command")]
        [Preserve]
        static private void HelpCommand(string command = null)
        {
            StringBuilder sb = new StringBuilder();
            // With no argument, prints every alias in Name order, joined by ", ".
            if (string.IsNullOrEmpty(command))
            {
                sb.Append("All commands: ");
                for (int i = 0; i < s_SortedCommands.Count; ++i)
                {
                    if (i > 0)
                    {
                        sb.Append(", ");
                    }

                    sb.Append(s_SortedCommands[i].Alias);
                }
            }
            else
            {
                Command cmd;
                // The lookup uses the given text as is, so the name must match the lowercase
                // alias.
                s_Commands.TryGetValue(command, out cmd);
                if (cmd == null)
                {
                    sb.Append("Unknown command: ").Append(command);
                }
                else
                {
                    // Output form is ":: alias [params]" with the help text on a new line, each
                    // part dropped when empty.
                    sb.Append(":: ").Append(cmd.Alias);
                    if (!string.IsNullOrEmpty(cmd.Parameters))
                    {
                        sb.Append(' ').Append(cmd.Parameters);
                    }
                    if (!string.IsNullOrEmpty(cmd.Help))
                    {
                        sb.Append('\n').Append(cmd.Help);
                    }
                }
            }

            Debug.Log(sb.ToString());
        }

        #endregion // Commands
    }
}
