// Stands in for the phone's Microsoft.Xna.Framework.GamerServices.MessageBoxIcon (Microsoft.Xna.Framework.GamerServices.dll).
namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        None = 0,
        Error = 1,
        Warning = 2,
        Alert = 3
    }
}
