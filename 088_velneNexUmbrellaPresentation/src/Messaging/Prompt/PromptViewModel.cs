/*
 * View model behind a text-entry dialog. It holds the entered text as a dynamic property and
 * exposes Ok and Cancel commands that end the dialog through the assigned messaging controller.
 * Controller must be set before either command runs, because both call it without a check.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

using Microsoft.Practices.ServiceLocation;

using velneNex.Umbrella.Client.Commands;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Presentation.Light;
using velneNex.Umbrella.Presentation.Light.Extensions.DynamicProperties;
using velneNex.Umbrella.Services.Messaging;

namespace velneNex.Umbrella.Presentation.Messaging.Prompt
{
	public class PromptViewModel : ViewModelBase, IMessagingViewModel
	{
		public PromptViewModel(string defaultValue = null)
		{
			// Attaches the Value property with defaultValue as its initial value, which may be
			// null.
			this.Build(b =>
				b.Properties(pb => pb.Attach(this.Value, () => defaultValue))
			);

			this.DeclareOk();
			this.DeclareCancel();
		}

		#region Properties

		public PromptType Type { get; set; }

		public string Caption { get; set; }

		public string Text { get; set; }

		public IDynamicProperty<string> Value
		{
			get
			{
				return this.GetProperty<string>("Value");
			}
		}

		public IMessagingController Controller { get; set; }

		#endregion

		#region Commands

		private void DeclareOk()
		{
			this.DeclareCommand("Ok",
				ours =>
					ours.Execute(_ =>
					{
						this.Controller.Complete();
						return AsyncValue.Return(Unit.Default, Schedulers.Default);
					})
					.Error(err =>
					{
						// A failed completion is logged, and the prompt is then cancelled.
						this.Log().Error("Error while completing prompt");
						this.Controller.Cancel();
					})
					.CanExecute(this.Value.Value.StartWith(ThreadPoolScheduler, string.Empty).Select(s => !string.IsNullOrEmpty(s)))
			);
		}
		
		private void DeclareCancel()
		{
			this.DeclareCommand("Cancel",
				ours =>
					ours.Execute(_ =>
					{
						this.Controller.Cancel();
						return AsyncValue.Return(Unit.Default, Schedulers.Default);
					})
					.Error(err => { this.Log().Error("Error while cancelling prompt"); })
			);
		}

		#endregion

		public enum PromptType
		{
			Default = 0,
			
			Text = 1,

			Password = 2,

			Phone = 3
		}
	}
}
