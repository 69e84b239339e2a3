namespace Drive.Entities
{
    public class CommuteEditInfo
    {
    }
}
