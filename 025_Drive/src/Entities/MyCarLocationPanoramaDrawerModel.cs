namespace Drive.Entities
{
    public class MyCarLocationPanoramaDrawerModel
    {
    }
}
