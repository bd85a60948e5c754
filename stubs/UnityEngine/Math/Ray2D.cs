// Stand-in for UnityEngine.Ray2D (2D ray: origin and unit direction).
namespace UnityEngine
{
    public struct Ray2D
    {
        Vector2 _origin;
        Vector2 _direction;

        public Vector2 origin { get { return _origin; } set { _origin = value; } }
        public Vector2 direction { get { return _direction; } set { _direction = value.normalized; } }
    }
}
