namespace Drive.Entities
{
    public class MyCarLocationModel
    {
    }
}
