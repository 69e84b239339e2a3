namespace Drive.Pages.Interfaces.FTU
{
    public enum MyRouteIntroState
    {
        First,
        Middle,
        Last
    }
}
