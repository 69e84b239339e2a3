using System;

namespace velneNex.Umbrella.Web.Query
{
	/// <summary>
	///   Represents an entity <typeparamref name="TEntity">type</typeparamref> received as the result of a <see cref="IQuery">query</see>
	/// </summary>
	/// <typeparam name="TEntity"> The type of the result </typeparam>
	public interface IQueryEntity<TEntity> : IAsyncValue<TEntity>, IObservable<TEntity>
	{
		/// <summary>
		/// The query that produced this entity.
		/// </summary>
		IQuery Query { get; }
	}
}
