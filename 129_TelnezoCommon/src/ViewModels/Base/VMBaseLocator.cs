/*
 * Service locator over an Autofac container. The constructor stores itself as the static Instance
 * and registers the page viewmodels, callers then add more registrations, and BuildContainer turns
 * the builder into the container that Resolve uses. Resolve throws until BuildContainer has run,
 * because container is null before that.
 */
using Autofac;
using Telnezo.Common.ViewModels;
using GalaSoft.MvvmLight;

namespace Telnezo.Common.ViewModels.Base
{
    public class VMBaseLocator
    {
        private IContainer container;
        private ContainerBuilder builder;
        private static VMBaseLocator instance;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <remarks>It registers all viewmodels</remarks>
        public VMBaseLocator()
        {
            // Each new locator replaces the static Instance, so the last one constructed wins.
            instance = this;

            // Create autofac builder
            builder = new ContainerBuilder();

            // Register viewmodels
            builder.RegisterType<VMInitPage>();
            builder.RegisterType<VMLoginPage>();
            builder.RegisterType<VMRegisterPage>();
            builder.RegisterType<MainHubPageViewModel>();
            builder.RegisterType<TermsOfUsePageViewModel>();
            builder.RegisterType<ResetPageViewModel>();
            builder.RegisterType<SupportViewModel>();
            builder.RegisterType<InformationViewModel>();
            builder.RegisterType<AboutViewModel>();
        }


        public static VMBaseLocator Instance
        {
            get { return instance; }
        }

        public void RegisterType<T, K>()
        {
            builder.RegisterType<T>().As<K>();
        }

        /// <summary>
        /// SingleInstance makes the container hand out one shared object for every resolve of K.
        /// </summary>
        public void RegisterTypeSingleInstance<T, K>()
        {
            builder.RegisterType<T>().As<K>().SingleInstance();
        }

        public void RegisterType<T>()
        {
            builder.RegisterType<T>();
        }

        public void RegisterTypeSingleInstance<T>()
        {
            builder.RegisterType<T>().SingleInstance();
        }

        public T Resolve<T>()
        {
            return container.Resolve<T>();
        }

        public void BuildContainer()
        {
            // Registrations made on the builder after this call are not in the built container.
            container = builder.Build();
        }
    }
}
