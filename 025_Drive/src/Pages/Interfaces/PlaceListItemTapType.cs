namespace Drive.Pages.Interfaces
{
    public enum PlaceListItemTapType
    {
        Item,
        Icon
    }
}
