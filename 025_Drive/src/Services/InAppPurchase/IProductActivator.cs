/*
 * Contract for anything that is switched on by one argument-free Activate call.
 */
namespace Drive.Services.InAppPurchase
{
    public interface IProductActivator
    {
        void Activate();
    }
}
