/*
 * Extension methods that show a ShowViewModel through IAsyncMessagingService. With buttons, the
 * pressed button is captured and mapped to a MessagingButtonResult. With caller commands, the
 * result waits on a gate that a command's completion opens. The ShowIfNecessary variants first
 * read a boolean setting. When it is true, the dialog is skipped and a null result flows on.
 * Otherwise the dialog is shown with an opt-out box, and on a MessagingResult.Unknown result the
 * box's value is saved back under the same key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using velneNex.Umbrella.Client.Commands;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Presentation.Commands;
using velneNex.Umbrella.Presentation.Light;
using velneNex.Umbrella.Presentation.Messaging.Show;
using velneNex.Umbrella.Services.Contract.Settings;
using velneNex.Umbrella.Services.Messaging;
using Microsoft.Practices.ServiceLocation;
using System.Reactive;
using System.Reactive.Subjects;
using System.Reactive.Linq;

namespace velneNex.Umbrella.Presentation.Messaging
{
	public static class ShowExtensions
	{
		public static IAsyncValue<MessagingButtonResult> ShowIfNecessary<TSettingKey>( this IAsyncMessagingService service, IServiceLocator serviceLocator, string caption, string text, TSettingKey settingKey, ISettingsService<TSettingKey> settingsService, bool defaultDontShowAgain = false, params MessagingButton[] buttons )
		{
			// With no buttons given, a lone Ok button is shown.
			if( !buttons.Safe().Any() )
			{
				buttons = new[]
				{
					MessagingButton.Ok
				};
			}

			// Captured by each button's Execute closure and read once the dialog result arrives.
			// It stays null if no button was pressed, which ToResult turns into Canceled.
			MessagingButton selectedButton = null;
			return InnerShow( service, serviceLocator, caption, text, vm => vm.GetCommands( r => selectedButton = r, buttons ), settingKey, settingsService, defaultDontShowAgain )
				.Select( r => ToResult( r, selectedButton ) );
		}

		public static IAsyncValue<Unit> ShowIfNecessary<TSettingKey>( this IAsyncMessagingService service, IServiceLocator serviceLocator, string caption, string text, TSettingKey settingKey, ISettingsService<TSettingKey> settingsService, bool defaultDontShowAgain = false, params MessagingCommand[] commands )
		{
			if( !commands.Safe().Any() )
			{
				// With no commands, this falls back to the Ok-button overload and drops its
				// result.
				return ShowIfNecessary( service, serviceLocator, caption, text, settingKey, settingsService, defaultDontShowAgain, new MessagingButton[0] ).SelectValueUnit();
			}

			// Replays one value, so a signal raised before Zip has subscribed to the gate is still
			// seen.
			ReplaySubject<Unit> gate = new ReplaySubject<Unit>( 1 );
			// A skipped dialog runs no command, so the gate is opened here to let Zip emit.
			return InnerShow( service, serviceLocator, caption, text, vm => vm.GetCommands( () => gate.OnNext( Unit.Default ), commands ), settingKey, settingsService, defaultDontShowAgain )
				.Select( r => { if( !r.HasValue ) gate.OnNext( Unit.Default ); return r; } )
				.SelectUnit()
				.Zip( gate )
				.SelectValueUnit();
		}

		public static IAsyncValue<MessagingButtonResult> Show( this IAsyncMessagingService service, IServiceLocator serviceLocator, string caption, string text, params MessagingButton[] buttons )
		{
			if( !buttons.Safe().Any() )
			{
				buttons = new[]
				{
					MessagingButton.Ok
				};
			}

			MessagingButton selectedButton = null;
			return InnerShow( service, serviceLocator, caption, text, vm => vm.GetCommands( r => selectedButton = r, buttons ) )
				.Select( r => ToResult( r, selectedButton ) );
		}

		public static IAsyncValue<Unit> Show( this IAsyncMessagingService service, IServiceLocator serviceLocator, string caption, string text, params MessagingCommand[] commands )
		{
			if( !commands.Safe().Any() )
			{
				return Show( service, serviceLocator, caption, text, new MessagingButton[0] ).SelectValueUnit();
			}

			Subject<Unit> gate = new Subject<Unit>();
			// Zip emits only once both the dialog result and a command's completion signal have
			// arrived.
			return InnerShow( service, serviceLocator, caption, text, vm => vm.GetCommands( () => gate.OnNext( Unit.Default ), commands ) )
				.SelectUnit()
				.Zip( gate )
				.SelectValueUnit();
		}

		private static IAsyncValue<MessagingResult> InnerShow( IAsyncMessagingService service, IServiceLocator serviceLocator, string caption, string text, Func<ShowViewModel, IEnumerable<MessagingCommand>> commandsFactory )
		{
			// ServiceLocator is set on the view model before it is passed to ShowAsync.
			return service.ShowAsync( new ShowViewModel( caption, text, commandsFactory )
			{
				ServiceLocator = serviceLocator
			} );
		}

		private static IAsyncValue<MessagingResult?> InnerShow<TSettingKey>( IAsyncMessagingService service, IServiceLocator serviceLocator, string caption, string text, Func<ShowViewModel, IEnumerable<MessagingCommand>> commandsFactory, TSettingKey settingKey, ISettingsService<TSettingKey> settingsService, bool defaultDontShowAgain = false )
		{
			// The setting is read with false as its default. If it is true, null is emitted on
			// Schedulers.Default without showing anything. If it is false, the dialog is shown.
			// Any result other than Unknown passes straight through. On Unknown, the first
			// DontAskAgain value is stored under settingKey before the result is emitted. For
			// example, the user ticks the box and the dialog ends Unknown: the setting becomes
			// true, and the next call yields null, which ToResult maps to None.
			return
				settingsService.GetValue( settingKey, () => false )
					.SelectMany( dontShowAgain => { if( dontShowAgain ) return Observable.Return( default( MessagingResult? ), Schedulers.Default ); else { ShowViewModel vm = new ShowViewModel( caption, text, defaultDontShowAgain, commandsFactory ) { ServiceLocator = serviceLocator }; return service.ShowAsync( vm ).Select( r => r as MessagingResult? ).SelectMany( r => { if( !r.HasValue || r.Value != MessagingResult.Unknown ) return Observable.Return( r, Schedulers.Default ); else { return vm.DontAskAgain.Value.Take( 1 ).SelectMany( v => settingsService.SetValue( settingKey, v ) ).Select( a => r ); } } ); } } )
					.AsAsyncValue();
		}

		/// <summary>
		/// Replaces each caller command's Command in place with a CommandDecorator. Its first
		/// callback calls Complete for a MessagingAction of Unknown and Cancel for any other value.
		/// Its second callback calls commandCompleted.
		/// </summary>
		private static MessagingCommand[] GetCommands( this ShowViewModel vm, Action commandCompleted, params MessagingCommand[] commands )
		{
			return
				commands
					.Do
					(
						c => c.Command = new CommandDecorator( c.Command, _ => { if( c.MessagingAction == MessagingResult.Unknown ) vm.Controller.Complete(); else vm.Controller.Cancel(); }, _ => commandCompleted() )
					)
					.ToArray();
		}

		/// <summary>
		/// Builds one MessagingCommand per button through the view model's command provider, keyed
		/// by the button text. Failures are logged.
		/// </summary>
		private static MessagingCommand[] GetCommands( this ShowViewModel vm, Action<MessagingButton> resultSelector, params MessagingButton[] buttons )
		{
			return
				buttons
					.Select
					(
							button =>
								new MessagingCommand
								{
									Text = button.Text,
									Command = vm.CommandProvider().Get
									(
										button.Text,
										c => c
											.Execute( _ =>
											{
												// The button is recorded before the dialog is
												// closed, so ToResult can read it once the result
												// arrives.
												resultSelector( button );
												if( button.MessagingAction == MessagingResult.Unknown ) vm.Controller.Complete();
												else vm.Controller.Cancel();
											} )
											.Error( e => vm.Log().Error( "Command failed", e ) )
									)
								}
					)
					.ToArray();
		}

		private static MessagingButtonResult ToResult( MessagingResult messagingResult, MessagingButton selectedButton )
		{
			// A pressed Yes with result Unknown yields Yes's Result. A Canceled result or no
			// pressed button yields Canceled.
			return messagingResult != MessagingResult.Canceled && selectedButton != null ? selectedButton.Result : MessagingButtonResult.Canceled;
		}

		private static MessagingButtonResult ToResult( MessagingResult? messagingResult, MessagingButton selectedButton )
		{
			// A null result means the setting suppressed the dialog, which maps to None.
			return messagingResult.HasValue ? ToResult( messagingResult.Value, selectedButton ) : MessagingButtonResult.None;
		}
	}
}
