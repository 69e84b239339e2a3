using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows.Threading;
using velneNex.Umbrella;
using velneNex.Umbrella.Client.Commands;
using velneNex.Umbrella.Concurrency;
using Xunit;

namespace Tests.UmbrellaClient
{
    [Collection("PhoneHost")]
    public class CommandTests
    {
        [Fact]
        public void Command_FollowsItsCanExecuteAndRuns()
        {
            var schedulers = UmbrellaApp.Start().Resolve<ISchedulers>();
            var provider = new CommandProvider2(schedulers);
            var canSave = new Subject<bool>();
            var saved = 0;
            var changes = 0;
            var command = provider.Get("Save", b => b.Execute(_ => saved++).CanExecute(canSave).Error(e => { }));
            command.CanExecuteChanged += (s, e) => changes++;

            canSave.OnNext(false);
            DispatcherLoop.Current.Pump();
            Assert.False(command.CanExecute(null));
            Assert.Equal(1, changes);

            canSave.OnNext(true);
            DispatcherLoop.Current.Pump();
            Assert.True(command.CanExecute(null));
            command.Execute(null);
            Assert.Equal(1, saved);
            Assert.Same(command, provider.Get("Save", b => b));
        }

        [Fact]
        public void AsyncCommand_CannotRunAgainUntilItsValueArrives_AndHandsTheResultOn()
        {
            var schedulers = UmbrellaApp.Start().Resolve<ISchedulers>();
            var reply = new Subject<string>();
            string result = null;
            var command = new CommandProvider2(schedulers).GetAsync<string>("Send",
                b => b.Execute(_ => reply.Take(1).AsAsyncValue()).Callback(r => result = r).Error(e => { }));

            command.Execute(null);
            Assert.True(command.IsExecuting);
            Assert.False(command.CanExecute(null));

            reply.OnNext("sent");
            SpinWait.SpinUntil(() => !command.IsExecuting, 5000);
            Assert.Equal("sent", result);
            Assert.False(command.IsExecuting);
            Assert.True(command.CanExecute(null));
        }

        [Fact]
        public void Command_WithADependencyThatCannotRun_CannotRun_AndAFailureGoesToItsHandler()
        {
            var schedulers = UmbrellaApp.Start().Resolve<ISchedulers>();
            var provider = new CommandProvider2(schedulers);
            Exception failure = null;
            var blocked = provider.Get("Blocked", b => b.Execute(_ => { }).CanExecute(_ => false).Error(e => { }));
            var failing = provider.Get("Failing", b => b.Execute(_ => { throw new InvalidOperationException("no"); }).Error(e => failure = e));
            var dependent = provider.Get("Dependent", b => b.Execute(_ => { }).Execute(blocked).Error(e => { }));

            Assert.False(dependent.CanExecute(null));
            failing.Execute(null);
            Assert.Equal("no", failure.Message);
            Assert.True(failing.CanExecute(null));
        }

        [Fact]
        public void AsyncCommand_WithADependencyTakingItsResult_CanRun_AndHandsTheResultToIt()
        {
            var schedulers = UmbrellaApp.Start().Resolve<ISchedulers>();
            var provider = new CommandProvider2(schedulers);
            var shown = 0;
            var show = provider.Get<int>("ShowCount", b => b.Execute(count => shown = count).Error(e => { }));
            var count = provider.GetAsync<string, int>("Count", b => b.Execute(text => AsyncValue.Return(text.Length)).Callback(show).Error(e => { }));

            Assert.True(count.CanExecute("four"));
            count.Execute("four");
            SpinWait.SpinUntil(() => shown == 4, 5000);
            Assert.Equal(4, shown);
        }
    }
}
