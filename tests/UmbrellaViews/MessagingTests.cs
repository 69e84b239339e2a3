using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using velneNex.Umbrella.Client.Commands;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Presentation.Light;
using velneNex.Umbrella.Presentation.Light.Extensions;
using velneNex.Umbrella.Presentation.Light.Extensions.LoadingOrchestration;
using velneNex.Umbrella.Presentation.Messaging;
using velneNex.Umbrella.Presentation.Messaging.Prompt;
using velneNex.Umbrella.Presentation.Messaging.Show;
using velneNex.Umbrella.Services.Settings;
using velneNex.Umbrella.Views;
using velneNex.Umbrella.Views.Messaging;
using velneNex.Umbrella.Views.Messaging.DisplayStrategies;
using velneNex.Umbrella.Views.Messaging.Prompt;
using velneNex.Umbrella.Views.Messaging.Show;
using Xunit;

namespace Tests.UmbrellaViews
{
    [Collection("PhoneHost")]
    public class MessagingTests
    {
        private static AsyncMessagingService Service(out velneNex.Umbrella.Patterns.IoC.Container container)
        {
            container = UmbrellaApp.Start();
            var dispatcher = container.Resolve<ISchedulers>().Dispatcher;
            var frame = new PhoneApplicationFrame();
            var popups = new PhonePopupManager(frame, dispatcher);
            return new AsyncMessagingService(view => new PopupDisplayStrategy(popups, frame.CreatePopup(view, dispatcher), Scheduler.Default),
                    view => new GenericView(view, dispatcher), dispatcher, Scheduler.Default)
                .Register<PromptViewModel, PromptControl>()
                .Register<ShowViewModel, ShowControl>();
        }

        private static T Shown<T>() where T : FrameworkElement
        {
            for (var end = DateTime.UtcNow.AddSeconds(10); DateTime.UtcNow < end; Thread.Sleep(10))
            {
                DispatcherLoop.Current.Pump();
                var control = Popup.OpenPopups.Select(p => p.Child as Panel).Where(p => p != null).SelectMany(p => p.Children).OfType<T>().FirstOrDefault();
                if (control != null && ((FrameworkElement)control.FindName("Caption")) != null && ((TextBlock)control.FindName("Caption")).Text != null) return control;
            }
            throw new TimeoutException("No " + typeof(T).Name + " was shown.");
        }

        private static bool IsOpen(FrameworkElement control)
        {
            return Popup.OpenPopups.Any(p => p.Child is Panel && ((Panel)p.Child).Children.Contains(control));
        }

        private static void PumpUntil(Func<bool> condition)
        {
            for (var end = DateTime.UtcNow.AddSeconds(10); !condition(); Thread.Sleep(10))
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("The condition never held.");
                DispatcherLoop.Current.Pump();
            }
        }

        [Fact]
        public void Prompt_ShowsItsControlInAPopup_AndGivesWhatTheUserTyped()
        {
            velneNex.Umbrella.Patterns.IoC.Container container;
            var service = Service(out container);
            string answer = null;
            var done = false;
            service.Prompt(container, "Rename", "The video's new name", Scheduler.Default, defaultValue: "Lake").Subscribe(a => answer = a, () => done = true);

            var prompt = Shown<PromptControl>();
            Assert.Equal("The video's new name", ((TextBlock)prompt.FindName("Text")).Text);
            var box = (TextBox)prompt.FindName("PART_TextBox");
            PumpUntil(() => box.Text == "Lake");
            box.Text = "Lake at dawn";
            // The user taps Ok once it is enabled: its can-execute follows the typed text asynchronously.
            var ok = (Button)prompt.FindName("Ok");
            PumpUntil(() => ok.Command != null && ok.Command.CanExecute(null));
            ok.RaiseTap();
            PumpUntil(() => done);

            Assert.Equal("Lake at dawn", answer);
            PumpUntil(() => !IsOpen(prompt));
        }

        [Fact]
        public void Show_ReportsTheButtonTapped_AndACancelledPromptGivesNothing()
        {
            velneNex.Umbrella.Patterns.IoC.Container container;
            var service = Service(out container);
            var result = MessagingButtonResult.None;
            service.Show(container, "Delete", "Delete this video?", MessagingButton.Yes, MessagingButton.No).Subscribe(r => result = r);

            var show = Shown<ShowControl>();
            PumpUntil(() => ((ItemsControl)show.FindName("Commands")).Items.Count == 2);
            var yes = ((ItemsControl)show.FindName("Commands")).Items.Cast<MessagingCommand>().First();
            Assert.Equal("Yes", yes.Text);
            yes.Command.Execute(null);
            PumpUntil(() => result != MessagingButtonResult.None);
            Assert.Equal(MessagingButtonResult.Yes, result);
            PumpUntil(() => !IsOpen(show));

            var cancelled = false;
            string answer = null;
            service.Prompt(container, "Rename", "New name", Scheduler.Default).Subscribe(a => answer = a, () => cancelled = true);
            var prompt = Shown<PromptControl>();
            PumpUntil(() => ((Button)prompt.FindName("Cancel")).Command != null);
            ((Button)prompt.FindName("Cancel")).RaiseTap();
            PumpUntil(() => cancelled);
            Assert.Null(answer);
            PumpUntil(() => !IsOpen(prompt));
        }

        [Fact]
        public void ShowIfNecessary_WhenTheUserAskedNotToSeeItAgain_ShowsNothingAndEnds()
        {
            velneNex.Umbrella.Patterns.IoC.Container container;
            var service = Service(out container);
            var key = "SwipeTip" + Guid.NewGuid().ToString("N");
            var settings = new SettingsService<string>(new IsolatedStorageSettingProvider(Scheduler.Immediate, Scheduler.Immediate), Scheduler.Immediate);
            settings.SetValue(key, true).Wait();
            var gotIt = new MessagingCommand { Text = "Got it", Command = new CommandProvider2(container.Resolve<ISchedulers>()).Get("Got it", b => b.Execute(_ => { }).Error(e => { })) };

            var done = false;
            service.ShowIfNecessary(container, "Tip", "Swipe left to delete a video.", key, settings, false, gotIt).Subscribe(_ => done = true);

            PumpUntil(() => done);
            Assert.DoesNotContain(Popup.OpenPopups, p => p.Child is Panel && ((Panel)p.Child).Children.OfType<ShowControl>().Any());
        }

        private class PresentHolder : IAsyncValueViewModel<string>
        {
            public IObservable<AsyncValueDataState> State { get { return Observable.Return(AsyncValueDataState.ValuePresent); } }
            public System.Windows.Input.ICommand Fetch { get { return null; } }
            public IObservable<ValueContext> Value { get { return Observable.Never<ValueContext>(); } }
            public IObservable<Exception> Error { get { return Observable.Never<Exception>(); } }
            public void ViewInitialized() { }
            public string Name { get { return "Videos"; } }
            public bool IsDisposed { get { return false; } }
            public void Clear() { }
            public void Dispose() { }
        }

        [Fact]
        public void ASourceDecoratorWithAnEmptyCheck_PassesOnAValuePresentThatComesBeforeItsFirstValue()
        {
            var decorator = new AsyncValueViewModelSourceDecorator<string, string, string>("Titles", new PresentHolder(),
                () => velneNex.Umbrella.AsyncValue.Return("Lake", Scheduler.Immediate), (videos, title) => title + videos, string.IsNullOrEmpty);
            var states = new System.Collections.Generic.List<AsyncValueDataState>();
            Exception error = null;

            decorator.State.Subscribe(states.Add, e => error = e);

            Assert.Null(error);
            Assert.Equal(new[] { AsyncValueDataState.ValuePresent }, states);
        }

        private class Orchestrator : ILoadingOrchestrator, ILoadingOrchestratorFactory
        {
            public readonly Subject<bool> CanLoad = new Subject<bool>();
            public IObservable<bool> ObserveCanLoad(string viewName) { return viewName == "Details" ? CanLoad : Observable.Never<bool>(); }
            public ILoadingOrchestrator GetLoadingOrchestrator(IView view) { return this; }
            public void Dispose() { }
        }

        [Fact]
        public void AChildViewModelAddedWithAViewName_IsBuiltOnlyOnceItsViewMayLoad()
        {
            var container = UmbrellaApp.Start();
            var orchestrator = new Orchestrator();
            var created = 0;
            var page = new ViewModelBase();
            page.View = new GenericView(new Grid(), container.Resolve<ISchedulers>().Dispatcher);
            page.Build(b => b
                .LoadingOrchestration(o => o.EnableViewModelCreationOrchestration(true).OrchestratorFactory(orchestrator))
                .Children(c => c.Add(new ViewModelBase { ServiceLocator = container }, vm => created++, "Details")));
            page.ServiceLocator = container;

            Thread.Sleep(100);
            DispatcherLoop.Current.Pump();
            Assert.Equal(0, created);

            orchestrator.CanLoad.OnNext(true);
            PumpUntil(() => created == 1);
        }
    }
}
