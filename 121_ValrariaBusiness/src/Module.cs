/*
 * Registers the business services with the IoC container. Initialize only adds a FastResolver.
 * InitializeFast maps each contract to a factory lambda for the offer service, the tile manager,
 * NFC, uploads and background transfers.
 */
using Valraria.Business.Contracts;
using Valraria.Business.Services;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Patterns.IoC;
using velneNex.Umbrella.Services.Contract.Communication;
using velneNex.Umbrella.Services.Contract.Persistence;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;

namespace Valraria.Business
{
    public class Module
    {
        public static void Initialize(Container container)
        {
            container.AddResolver(new FastResolver());
        }

        public static void InitializeFast(Container container)
        {
            container.Register<IValrariaOfferService>(c => new ValrariaOfferService());
            container.Register<velneNex.Umbrella.Utilities.Tiles.ITileManager>(c => new velneNex.Umbrella.Phone.Utilities.Tiles.Managers.ExtendedPhoneTileManager());
            // Every custom NFC record is typed with the external type "valraria", so both phones
            // must use this same prefix to recognise each other's records.
            container.Register<INfcService>(c => new NfcService("valraria", Schedulers.Default));
            // The upload factory gets its IBackgroundTransferService from the container argument,
            // so it uses the instance built by the registration just below instead of creating its
            // own.
            container.Register<IUploadService>(c =>
                new UploadService(
                    c.Resolve<IBackgroundTransferService>(), Schedulers.Default));
            // This transfer service runs on isolated storage and the dispatcher scheduler from
            // ISchedulers, while the NFC and upload services use Schedulers.Default.
            container.Register<IBackgroundTransferService>(c =>
                new velneNex.Umbrella.Services.BackgroundTransfer.BackgroundTransferService(
                    c.Resolve<IIsolatedStorageService>(),
                    c.Resolve<ISchedulers>().Dispatcher));
        }
    }
}
