/*
 * Declares an operation carrying a name, a description and a typed result. Because TResult is
 * covariant, an IPostContainer of a derived type is assignable to one of its base type.
 */
using System.ComponentModel;
using Ixnotia.Locker.Api.Errors;
using Ixnotia.Locker.Models;

namespace Ixnotia.Locker.Api.Media
{
	public interface IPostContainer<out TResult> : IOperation
	{
		string Name { get; set; }

		string Description { get; set; }

		TResult Result { get; }
	}
    
	public enum MediaFilters
	{
		all,
		picture,
		video,
	}
}
