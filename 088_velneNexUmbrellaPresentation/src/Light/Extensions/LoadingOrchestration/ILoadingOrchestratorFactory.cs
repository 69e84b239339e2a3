/*
 * Produces the loading orchestrator for a given view.
 */
namespace velneNex.Umbrella.Presentation.Light.Extensions.LoadingOrchestration
{
    public interface ILoadingOrchestratorFactory
    {
        ILoadingOrchestrator GetLoadingOrchestrator(IView view);
    }
}
