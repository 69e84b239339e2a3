namespace Valraria.Constants.PageConstnats
{
    /// <summary>
    /// Declares no members. References must use the namespace exactly as declared,
    /// Valraria.Constants.PageConstnats.
    /// </summary>
    public class AudioConstants
    {
    }
}
