namespace Raldavan.Common.UI.MVVM
{
    /// <summary>
    /// An existing item takes on the data of a newer copy of itself.
    /// </summary>
    public interface IRefreshDataObject<T>
        where T : IRefreshDataObject<T>
    {
        /// <summary>
        /// Additional data may be copied to the target item, if needed
        /// </summary>
        void Refresh(T newItem);
    }
}
