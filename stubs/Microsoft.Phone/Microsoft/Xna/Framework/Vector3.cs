// Stands in for the phone's Microsoft.Xna.Framework.Vector3 (Microsoft.Xna.Framework.dll).
namespace Microsoft.Xna.Framework
{
    public struct Vector3
    {
        public float X;

        public float Y;

        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
