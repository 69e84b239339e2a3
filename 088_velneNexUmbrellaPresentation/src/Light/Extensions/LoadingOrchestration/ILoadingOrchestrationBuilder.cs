/*
 * Public face of loading orchestration setup, linking back to the parent view model builder.
 */
namespace velneNex.Umbrella.Presentation.Light.Extensions.LoadingOrchestration
{
    public interface ILoadingOrchestrationBuilder
    {
        IViewModelBuilder ParentBuilder { get; }
    }
}
