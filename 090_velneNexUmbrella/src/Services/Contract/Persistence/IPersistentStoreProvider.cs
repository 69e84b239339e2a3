/*
 * Registers a persistable state and returns an IDisposable handle.
 */
using System;
using velneNex.Umbrella.Patterns;

namespace velneNex.Umbrella.Services.Contract.Persistence
{
	public interface IPersistentStoreProvider
	{
		IDisposable Register(IPersistableState persistableState);
	}
}
