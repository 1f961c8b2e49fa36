/*
 * Holds the console state shared across instances: the registered modules, the debug objects, and
 * a count of running blocking operations. Constructing it also parses the commands.
 */
using System.Collections.Generic;

namespace Filament.Debugging
{
    public sealed class DebugData
    {
        public readonly HashSet<IConsoleModule> Modules = new HashSet<IConsoleModule>();
        public readonly HashSet<IConsoleDebugObject> DebugObjects = new HashSet<IConsoleDebugObject>();

        private int m_BlockingOperationCount;
        /// <summary>
        /// A count rather than a flag, so nested Begin/End pairs keep blocking until the outermost
        /// End.
        /// </summary>
        public bool IsBlocking => m_BlockingOperationCount > 0;

        public DebugData()
        {
            Command.Parse();
        }

        public void BeginBlockingOperation()
        {
            m_BlockingOperationCount++;
        }

        public void EndBlockingOperation()
        {
            m_BlockingOperationCount--;
        }
    }
}
