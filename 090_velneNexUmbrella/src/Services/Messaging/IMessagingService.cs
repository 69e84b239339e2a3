/*
 * Synchronous message box contract using the System.Windows button and result types.
 */
using System;
using System.Windows;

namespace velneNex.Umbrella.Services.Messaging
{
	public interface IMessagingService
	{
		MessageBoxResult Show(String text, String caption, MessageBoxButton buttons = default(MessageBoxButton));

		void Show(String text);
	}
}
