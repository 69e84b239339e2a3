/*
 * Builds the app's Autofac container. View models and editing services are each registered as one
 * shared instance with property autowiring, and INac is created by a factory that reads the app
 * version from the manifest. Each call returns a new, separate container.
 */
using Autofac;
using Nokia.CreativeStudio.L10n.Resx;
using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.Model.Contracts;
using System.Xml.Linq;

namespace Nokia.CreativeStudio.ViewModel.AutofacIntegration
{
	public static class AutofacBootsrapper
	{
		private const string NACK_KEY_QA = "YOUR_NACK_KEY_QA";
		private const string NACK_KEY_RELEASE = "YOUR_NACK_KEY_RELEASE";

		public static IContainer Bootstrap()
		{
			var builder = new ContainerBuilder();

			//ViewModels
			builder.RegisterType<IsBusyViewModel>().SingleInstance().PropertiesAutowired();
			builder.RegisterType<FloatingTextViewModel>().SingleInstance().PropertiesAutowired();
			builder.RegisterType<DepthOfFieldViewModel>().SingleInstance().PropertiesAutowired();
			builder.RegisterType<AdjustViewModel>().SingleInstance().PropertiesAutowired();
			builder.RegisterType<FiltersViewModel>().SingleInstance().PropertiesAutowired();
			builder.RegisterType<ColorPopViewModel>().SingleInstance().PropertiesAutowired();
			builder.RegisterType<ReframeViewModel>().SingleInstance().PropertiesAutowired();
			builder.RegisterType<BlurViewModel>().SingleInstance().PropertiesAutowired();
			builder.RegisterType<MainViewModel>().SingleInstance().PropertiesAutowired();

			builder.RegisterType<EditHistoryManager>().SingleInstance().PropertiesAutowired();
			builder.RegisterType<EditingContextFactory>().SingleInstance().PropertiesAutowired();
			// Registered under the interface only, so a request for the concrete SavingService
			// type will not resolve.
			builder.RegisterType<SavingService>().As<ISavingService>()
				.SingleInstance().PropertiesAutowired();
			builder.RegisterType<FileManager>().As<IFileManager>()
				.SingleInstance().PropertiesAutowired();
			builder.RegisterType<EditOperationFactory>().SingleInstance().PropertiesAutowired();
			// The factory runs on first resolve. If WMAppManifest.xml has no App element or no
			// Version attribute, reading .Value throws.
			builder.Register<INac>((c, p) => { return new NAC(AppResources.NLNokiaCreativeStudioAboutAppNameText, "MainPage", NACK_KEY_RELEASE, 
				XDocument.Load("WMAppManifest.xml").Root.Element("App").Attribute("Version").Value); }).SingleInstance();
			
			return builder.Build();
		}
	}
}
