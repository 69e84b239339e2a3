/*
 * Runs background upload work for whichever scheduled task kind invoked the agent. OnInvoke names
 * the run by task type and hooks application-wide unhandled exceptions on the UI dispatcher. It
 * then logs the start and last exit reason and hands off to a periodic or resource-intensive
 * transfer agent. Each path sets the agent's minimum-version flag and starts the transfer without
 * awaiting it. A continuation then unhooks the shared abort handler, logs any faults and calls
 * NotifyComplete.
 */
using Ixnotia.Locker.Api;
using Ixnotia.Locker.WP8.Common;
using Microsoft.Phone.Scheduler;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;

namespace Ixnotia.Locker.WP8.UploadAgent
{
	public class ScheduledAgent : ScheduledTaskAgent
	{
		private string _taskName;
		private ResourceIntensiveTransferAgent _resourceIntensiveTransferAgent;
		private PeriodicTransferAgent _periodicTransferAgent;


		public const string PeriodicName = "LockerPeriodicUploadAgent";
		public const string ResourceIntensiveName = "LockerResourceIntensiveUploadAgent";
		public const string Description = "Auto-Uploader for Locker App";


		/// <summary>
		/// The handler must be attached on the dispatcher thread; the TaskCompletionSource lets the
		/// caller await until attachment has actually happened.
		/// </summary>
		private async Task WireUnhandledException()
		{
			TaskCompletionSource<bool> completionSource = new TaskCompletionSource<bool>();

			Deployment.Current.Dispatcher.BeginInvoke(() =>
			{
				Application.Current.UnhandledException += Current_UnhandledException;

				completionSource.SetResult(true);
			});

			await completionSource.Task;
		}
		private void Current_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs args)
		{
			if (args != null)
			{
				Exception ex = args.ExceptionObject;
				LogException("Unhandled", ex);
			}

			if (Debugger.IsAttached)
			{
				Debugger.Break();
			}
		}
		private void LogException(string name, Exception exception)
		{
			if (exception != null)
			{
				string message = exception.Message;
				string stackTrace = exception.StackTrace;

				TransferAgent.LogForTest(string.Format("{0}: {1} : {2} : Exception : Type {3} : Message {4} : StackTrace {5}", _taskName, TransferAgent.DateTimeNowLogTimestamp, name, exception.GetType().Name, message, stackTrace));
			}
		}



		/// <summary>
		/// Tasks of any other type keep "UnknownTask", are only logged, start no transfer and reach
		/// no NotifyComplete call.
		/// </summary>
		protected override async void OnInvoke(ScheduledTask task)
		{
			_taskName = "UnknownTask";

			Type taskType = task.GetType();

			if (taskType == typeof(PeriodicTask))
				_taskName = AgentTypes.Periodic.ToString();
			else if (taskType == typeof(ResourceIntensiveTask))
				_taskName = AgentTypes.ResourceIntensive.ToString();

			await WireUnhandledException();

			TransferAgent.LogForTest(string.Format("{0}: {1} : OnInvoke", _taskName, TransferAgent.DateTimeNowLogTimestamp));
			TransferAgent.LogForTest(string.Format("{0}: {1} : LastExitReason : {2}", _taskName, TransferAgent.DateTimeNowLogTimestamp, task.LastExitReason));

			if (taskType == typeof(PeriodicTask))
				await InvokePeriodic();
			else if (taskType == typeof(ResourceIntensiveTask))
				await InvokeResourceIntensive();
		}
		private async Task InvokeResourceIntensive()
		{
			_resourceIntensiveTransferAgent = new ResourceIntensiveTransferAgent();
			_resourceIntensiveTransferAgent.WinPhoneClientMeetsMinimumVersion = await GetWinPhoneClientMeetsMinimumVersion();
			_resourceIntensiveTransferAgent.BackgroundAgentAborted += AgentBackgroundAgentAborted;
			// Execute is not awaited, so this method returns once the transfer starts;
			// NotifyComplete comes from the continuation.
			_resourceIntensiveTransferAgent.Execute("Invoke").ContinueWith(DoResourceIntensiveCompletion).ConfigureAwait(false);
		}
		private async Task InvokePeriodic()
		{
			_periodicTransferAgent = new PeriodicTransferAgent();
			_periodicTransferAgent.WinPhoneClientMeetsMinimumVersion = await GetWinPhoneClientMeetsMinimumVersion();
			_periodicTransferAgent.BackgroundAgentAborted += AgentBackgroundAgentAborted;
			_periodicTransferAgent.Execute("Invoke").ContinueWith(DoPeriodicCompletion).ConfigureAwait(false);
		}
		/// <summary>
		/// Unhooks the abort handler before completing, so the finished agent can no longer abort
		/// this run.
		/// </summary>
		private void DoResourceIntensiveCompletion(Task task)
		{
			_resourceIntensiveTransferAgent.BackgroundAgentAborted -= AgentBackgroundAgentAborted;
			DoCompletion(task);
		}
		private void DoPeriodicCompletion(Task task)
		{
			_periodicTransferAgent.BackgroundAgentAborted -= AgentBackgroundAgentAborted;
			DoCompletion(task);
		}
		/// <summary>
		/// Handle returns true for every inner exception, so each is logged and none is rethrown;
		/// NotifyComplete runs whether or not the task faulted.
		/// </summary>
		private void DoCompletion(Task task)
		{
			if (task.IsFaulted)
			{
				AggregateException aggregateException = task.Exception;

				if (aggregateException != null)
				{
					aggregateException.Handle(x =>
					{
						LogException("Task ", x);
						return true;
					});
				}
			}

			NotifyComplete();
		}
		/// <summary>
		/// Shared by both transfer agents; aborting ends the scheduled run.
		/// </summary>
		private void AgentBackgroundAgentAborted(object sender, EventArgs e)
		{
			Abort();
		}
		/// <summary>
		/// Starts at true, so it stays true when the last check was within a day or the call does
		/// not succeed. Only ArgumentNullException is caught; other exceptions propagate. Example:
		/// with a last check at Monday 09:00, a Tuesday 08:00 run skips the query, while a Tuesday
		/// 10:00 run queries.
		/// </summary>
		protected async Task<bool> GetWinPhoneClientMeetsMinimumVersion()
		{
			bool winPhoneClientMeetsMinimumVersion = true;

			try
			{
				DateTimeOffset now = DateTimeOffset.Now;

				if (now > UserSettings.LastForcedUpgradeCheckDate.AddDays(1))
				{
					// The date is stamped before the request, so a failed request is not retried
					// until another day passes.
					UserSettings.LastForcedUpgradeCheckDate = now;

					PropertiesApi client = new PropertiesApi(null);

					await client.Execute(false);

					if (client.Succeeded == true)
					{
						ClientProperties result = client.Result;

						winPhoneClientMeetsMinimumVersion = result.GetWinPhoneClientMeetsMinimumVersion();
					}
				}
			}
			catch (ArgumentNullException ex)
			{
				LogException("No default session in place for PropertiesApi call.", ex);
			}

			return winPhoneClientMeetsMinimumVersion;
		}
	}
}
