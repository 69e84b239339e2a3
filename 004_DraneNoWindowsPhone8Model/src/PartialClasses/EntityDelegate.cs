
/*
 * Generic callback taking a sender and an entity, contravariant in both type parameters.
 */
namespace DraneNo.WindowsPhone8.Model.PartialClasses {
	public delegate void EntityDelegate<in TSender, in TEntity>(TSender sender, TEntity entity);
}
