/*
 * Declares the one method an object uses to render its debug text through a given
 * ConsoleDebugRenderer.
 */
namespace Filament.Debugging
{
    public interface IConsoleDebugObject
    {
        void RenderDebugText(ConsoleDebugRenderer inRenderer);
    }
}
