// Stands in for the phone's Microsoft.Xna.Framework.Vector2 (Microsoft.Xna.Framework.dll).
namespace Microsoft.Xna.Framework
{
    public struct Vector2
    {
        public float X;

        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }
    }
}
