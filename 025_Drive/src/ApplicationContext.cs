namespace Drive
{
    public class ApplicationContext
    {
    }
}
