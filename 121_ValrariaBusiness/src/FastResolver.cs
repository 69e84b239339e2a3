/*
 * Resolves five service contracts by building each one lazily and caching it as a singleton on
 * this resolver instance. TryResolve builds a lookup key from the requested type's full name,
 * adding an underscore and the name when a name is given, and sends that key to a per-contract
 * builder; any other key yields null. Each builder uses double-checked locking on its own gate
 * object. The upload service's builder gets its background transfer dependency through the passed
 * container rather than constructing it directly.
 */
using velneNex.Umbrella.Patterns.IoC;
using System;
using Valraria.Business.Contracts;
using Valraria.Business.Services;
namespace Valraria.Business {
    public class FastResolver : IResolver {
        /// <summary>
        /// Cached instances, one per contract; null means not yet built, and each is assigned only
        /// inside its matching gate's lock.
        /// </summary>
        private object Valraria_Business_Contracts_IValrariaOfferService_Instance;

        private object velneNex_Umbrella_Utilities_Tiles_ITileManager_Instance;

        private object Valraria_Business_Contracts_INfcService_Instance;

        private object Valraria_Business_Contracts_IUploadService_Instance;

        private object velneNex_Umbrella_Services_Contract_BackgroundTransfer_IBackgroundTransferService_Instance;

        /// <summary>
        /// Lock objects, one per contract, so builds of different contracts never wait on the same
        /// lock.
        /// </summary>
        private object Valraria_Business_Contracts_IValrariaOfferService_Gate = new object();

        private object velneNex_Umbrella_Utilities_Tiles_ITileManager_Gate = new object();

        private object Valraria_Business_Contracts_INfcService_Gate = new object();

        private object Valraria_Business_Contracts_IUploadService_Gate = new object();

        private object velneNex_Umbrella_Services_Contract_BackgroundTransfer_IBackgroundTransferService_Gate = new object();

        /// <summary>
        /// Returns null for any key not matched below, and passes the context on to builders that
        /// resolve dependencies.
        /// </summary>
        public object TryResolve(Type type, string name, Container context) {
            string c;
            // Example: INfcService with a null or empty name gives
            // "Valraria.Business.Contracts.INfcService", which matches a case; with name "x" it
            // gives "Valraria.Business.Contracts.INfcService_x", which matches none, so any named
            // request returns null.
            if ((c = ((type.FullName) + ((string.IsNullOrEmpty(name) ? "" : ("_" + name))))) != null) {
                switch (c) {
                    case "Valraria.Business.Contracts.IValrariaOfferService":
                        return Valraria_Business_Contracts_IValrariaOfferService_Builder(context);
                    case "velneNex.Umbrella.Utilities.Tiles.ITileManager":
                        return velneNex_Umbrella_Utilities_Tiles_ITileManager_Builder(context);
                    case "Valraria.Business.Contracts.INfcService":
                        return Valraria_Business_Contracts_INfcService_Builder(context);
                    case "Valraria.Business.Contracts.IUploadService":
                        return Valraria_Business_Contracts_IUploadService_Builder(context);
                    case "velneNex.Umbrella.Services.Contract.BackgroundTransfer.IBackgroundTransferService":
                        return velneNex_Umbrella_Services_Contract_BackgroundTransfer_IBackgroundTransferService_Builder(context);
                }
            }
            return null;
        }

        /// <summary>
        /// The unlocked check skips locking once the instance exists; the second check inside the
        /// lock stops two threads that both saw null from each creating an instance.
        /// </summary>
        private object Valraria_Business_Contracts_IValrariaOfferService_Builder(Container c) {
            if (Valraria_Business_Contracts_IValrariaOfferService_Instance == null) {
                lock (Valraria_Business_Contracts_IValrariaOfferService_Gate) {
                    if (Valraria_Business_Contracts_IValrariaOfferService_Instance == null) {
                        Func<object> x = () => {
                            return new ValrariaOfferService();
                        };
                        // Storing and returning in one expression hands the first caller the exact
                        // instance it cached; later callers read the field below.
                        return Valraria_Business_Contracts_IValrariaOfferService_Instance = x.Invoke();
                    }
                }
            }
            return Valraria_Business_Contracts_IValrariaOfferService_Instance;
        }

        private object velneNex_Umbrella_Utilities_Tiles_ITileManager_Builder(Container c) {
            if (velneNex_Umbrella_Utilities_Tiles_ITileManager_Instance == null) {
                lock (velneNex_Umbrella_Utilities_Tiles_ITileManager_Gate) {
                    if (velneNex_Umbrella_Utilities_Tiles_ITileManager_Instance == null) {
                        Func<object> x = () => {
                            // ITileManager requests are answered with the phone tile manager as
                            // the concrete type.
                            return new velneNex.Umbrella.Phone.Utilities.Tiles.Managers.ExtendedPhoneTileManager();
                        };
                        return velneNex_Umbrella_Utilities_Tiles_ITileManager_Instance = x.Invoke();
                    }
                }
            }
            return velneNex_Umbrella_Utilities_Tiles_ITileManager_Instance;
        }

        private object Valraria_Business_Contracts_INfcService_Builder(Container c) {
            if (Valraria_Business_Contracts_INfcService_Instance == null) {
                lock (Valraria_Business_Contracts_INfcService_Gate) {
                    if (Valraria_Business_Contracts_INfcService_Instance == null) {
                        Func<object> x = () => {
                            // Every NFC message is published under the fixed "valraria" value
                            // passed here.
                            return new NfcService("valraria", velneNex.Umbrella.Concurrency.Schedulers.Default);
                        };
                        return Valraria_Business_Contracts_INfcService_Instance = x.Invoke();
                    }
                }
            }
            return Valraria_Business_Contracts_INfcService_Instance;
        }

        private object Valraria_Business_Contracts_IUploadService_Builder(Container c) {
            if (Valraria_Business_Contracts_IUploadService_Instance == null) {
                lock (Valraria_Business_Contracts_IUploadService_Gate) {
                    if (Valraria_Business_Contracts_IUploadService_Instance == null) {
                        Func<object> x = () => {
                            // The background transfer service is resolved while this gate is held;
                            // its builder locks a different gate, so this gate is not taken twice.
                            return new UploadService(c.Resolve<velneNex.Umbrella.Services.Contract.BackgroundTransfer.IBackgroundTransferService>(), velneNex.Umbrella.Concurrency.Schedulers.Default);
                        };
                        return Valraria_Business_Contracts_IUploadService_Instance = x.Invoke();
                    }
                }
            }
            return Valraria_Business_Contracts_IUploadService_Instance;
        }

        private object velneNex_Umbrella_Services_Contract_BackgroundTransfer_IBackgroundTransferService_Builder(Container c) {
            if (velneNex_Umbrella_Services_Contract_BackgroundTransfer_IBackgroundTransferService_Instance == null) {
                lock (velneNex_Umbrella_Services_Contract_BackgroundTransfer_IBackgroundTransferService_Gate) {
                    if (velneNex_Umbrella_Services_Contract_BackgroundTransfer_IBackgroundTransferService_Instance == null) {
                        Func<object> x = () => {
                            // The isolated storage service and the schedulers match no key in
                            // TryResolve, so the container must supply both; only the Dispatcher
                            // scheduler is passed on.
                            return new velneNex.Umbrella.Services.BackgroundTransfer.BackgroundTransferService(c.Resolve<velneNex.Umbrella.Services.Contract.Persistence.IIsolatedStorageService>(), c.Resolve<velneNex.Umbrella.Concurrency.ISchedulers>().Dispatcher);
                        };
                        return velneNex_Umbrella_Services_Contract_BackgroundTransfer_IBackgroundTransferService_Instance = x.Invoke();
                    }
                }
            }
            return velneNex_Umbrella_Services_Contract_BackgroundTransfer_IBackgroundTransferService_Instance;
        }
    }
}
