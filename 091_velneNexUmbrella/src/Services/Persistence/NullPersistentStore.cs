/*
 * Implements IPersistentStoreProvider without storing anything: Register ignores the given state
 * and returns a disposable built from Actions.Null.
 */
using System;
using System.Reactive;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Patterns;
using velneNex.Umbrella.Services.Contract.Persistence;

namespace velneNex.Umbrella.Services.Persistence
{
	public class NullPersistentStore : IPersistentStoreProvider
	{
		public IDisposable Register(IPersistableState persistableState)
		{
			return Actions.Null.ToDisposable();
		}
	}
}
