namespace velneNex.Umbrella.Views
{
    /// <summary>
    /// Designer related actions
    /// </summary>
    public static class Designer
    {
        private static bool? _isInDesignMode;

        /// <summary>
        /// Check if the Application is still in Design Mode
        /// </summary>
        public static bool IsInDesignMode
        {
            get
            {
                // The only value ever stored is false, so the getter returns false on every call.
                if (!_isInDesignMode.HasValue)
                {
                    _isInDesignMode = false;
                }
                return _isInDesignMode.Value;
            }
        }
    }
}
