/*
 * Reads and writes named settings of any type as async values.
 */
using System;
using System.Reactive;

namespace velneNex.Umbrella.Services.Contract.Settings
{
	public interface ISettingProvider
	{
		IAsyncValue<T> GetValue<T>(String name);
		IAsyncValue<Unit> SetValue<T>(String name, T value);
	}
}
