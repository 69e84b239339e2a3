/*
 * Maps one NavigationRequest to another asynchronously, with the navigation controller passed in.
 */
namespace velneNex.Umbrella.Presentation.Navigation
{
    public interface INavigationControllerRequestMapper<TPage>
    {
        IAsyncValue<NavigationRequest> MapRequestAsync(INavigationController<TPage> controller,
            NavigationRequest originalRequest);
    }
}
