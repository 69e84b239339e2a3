namespace DraneNo.ApiV3
{
    /// <summary>
    /// The names under which a wrapped service answer holds its result.
    /// </summary>
    public static class REST
    {
        public const string ResponseContainer = "Response";
        public const string ResponseItem = "Item";
    }
}
