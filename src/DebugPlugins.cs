namespace Filament.Debugging
{
    public static class DebugPlugins
    {
        private static int FilamentDebugging_GetUsedMemorySize()
        {
            // This isn't perfect, but lower overhead is more important.
            return (int) System.GC.GetTotalMemory(false);
        }

        public static float GetUsedMemorySize()
        {
            // 1 MB = 2^20 bytes
            return FilamentDebugging_GetUsedMemorySize() / (float)(1 << 20);
        }
    }
}
