/*
 * Contract for console modules. PauseComponent sets Paused and reports time-scale changes to them,
 * and StatsComponent collects their stats through ReportStats.
 */
namespace Filament.Debugging
{
    public interface IConsoleModule
    {
        bool Paused { get; set; }

        void ReportStats(ConsoleStats ioStats);
        void OnTimeScaleChanged(float inNewTimeScale);
    }
}
