namespace Valraria.InfraStructure.Utilities {

    /// <summary>
    /// Settings that govern what happens when navigating to the same location as already exists on the back stack and/or forward stack.
    /// </summary>
    public enum NavigationStrategy
    {
        /// <summary>
        /// Navigate forward normally, as if no special handling was defined.
        /// </summary>
        ForwardNormal,

        /// <summary>
        /// If destination and source Uri are equal back up the stack until the destination is found.
        /// </summary>
        BackIfSame,

        /// <summary>
        /// Do nothing if the destination and source Uri are equal.
        /// </summary>
        NothingIfSame,

        /// <summary>
        /// Back up the BackStack to the Main Page.
        /// </summary>
        BackFromMain
    }
}
