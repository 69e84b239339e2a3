/*
 * Exposes a repository's base address along with its service locator.
 */
using System;

namespace velneNex.Umbrella.Web.Query
{
	public interface IRepository : IServiceLocatorProvider
	{
		Uri BaseUri { get; }
	}
}
