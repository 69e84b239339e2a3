namespace Nokia.Beamer.NextGeneration.ViewModels
{
    /// <summary>
    /// Delgate, which is used to notify that the user attempted to shake the screen when Beaming the Screen
    /// </summary>
    /// <param name="sender"><see cref="object"/></param>
    /// <param name="e"><see cref="ShakeTestEventArgs"/></param>
    public delegate void ShakeTestEventHandler(object sender, ShakeTestEventArgs e);
}
