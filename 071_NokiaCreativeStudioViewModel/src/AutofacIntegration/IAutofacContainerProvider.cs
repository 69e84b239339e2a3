namespace Nokia.CreativeStudio.ViewModel.AutofacIntegration
{
    /// <summary>
    /// Autofac Provider Interface.
    /// </summary>
    public interface IAutofacContainerProvider
    {
        /// <summary>
        /// Gives access to the shared Autofac container.
        /// </summary>
        AutofacContainer AutofacContainer
        {
            get;
        }
    }
}
