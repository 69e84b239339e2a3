namespace Nokia.CreativeStudio.Model.Contracts
{
    /// <summary>
    /// Enumeration of all possible image editing history operation types.
    /// When a some editing operation is done, the history manager should record the operation in order to enable undo/redo functionality.
    /// </summary>
    public enum ImageEditingHistoryOperationType
    {
        /// <summary>
        /// Values follow declaration order, so reordering changes what a recorded number means.
        /// </summary>
        Brightness,

        Clarity,

        Colortone,

        VibranceAndDesaturation,

        Shadows,

        /// <summary>
        /// Members from here on name effects; those above name slider adjustments.
        /// </summary>
        NoEffect,

        VividEffect,
        
        RetrotoneEffect,
        
        BlackAndWhiteEffect,
        
        SunsetEffect,
        
        IndoorEffect,
        
        WarmCaressEffect,
        
        RetroCoolEffect,
        
        BlackWhiteStrongEffect,
       
        BlackWhiteAntiqueEffect,
        
        NightlifeEffect
    }
}
