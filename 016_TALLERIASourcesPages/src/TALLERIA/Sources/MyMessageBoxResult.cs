namespace TALLERIA.Sources
{
    /// <summary>
    /// The button that closed a MyMessageBox, numbered as MessageBoxResult: OK is the first
    /// button, None the Back key.
    /// </summary>
    public enum MyMessageBoxResult
    {
        None = 0,
        Button1 = 1,
        OK = Button1,
        Button2 = 2
    }
}
