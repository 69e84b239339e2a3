// Stands in for the phone's Microsoft.Xna.Framework.Content.ContentManager (Microsoft.Xna.Framework.dll);
// the parts only name the type.
namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
    }
}
