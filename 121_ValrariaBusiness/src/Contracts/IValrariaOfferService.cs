using Valraria.Entities;
namespace Valraria.Business.Contracts {
    /// <summary>
    /// Decides from the device maker whether offers should be shown.
    /// </summary>
    public interface IValrariaOfferService {
        /// <summary>
        ///     Returns whether any offer exists for the manufacturer.
        /// </summary>
        bool HasOffer(DeviceManufacturer manufacturer);
    }
}
