// Stand-in for UnityEngine.Rect (2D rectangle value type).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Rect : IEquatable<Rect>
    {
        float _xMin;
        float _yMin;
        float _width;
        float _height;

        public Rect(float x, float y, float width, float height)
        {
            _xMin = x;
            _yMin = y;
            _width = width;
            _height = height;
        }

        public Rect(Vector2 position, Vector2 size)
            : this(position.x, position.y, size.x, size.y)
        {
        }

        public Rect(Rect source)
            : this(source.x, source.y, source.width, source.height)
        {
        }

        public float x { get { return _xMin; } set { _xMin = value; } }
        public float y { get { return _yMin; } set { _yMin = value; } }
        public float width { get { return _width; } set { _width = value; } }
        public float height { get { return _height; } set { _height = value; } }

        public Vector2 size
        {
            get { return new Vector2(_width, _height); }
            set { _width = value.x; _height = value.y; }
        }

        // Setting the centre moves the rect and keeps its size.
        public Vector2 center
        {
            get { return new Vector2(_xMin + _width / 2f, _yMin + _height / 2f); }
            set { _xMin = value.x - _width / 2f; _yMin = value.y - _height / 2f; }
        }

        // Setting one edge keeps the opposite edge in place.
        public float xMin
        {
            get { return _xMin; }
            set { float oldMax = xMax; _xMin = value; _width = oldMax - _xMin; }
        }

        public float yMin
        {
            get { return _yMin; }
            set { float oldMax = yMax; _yMin = value; _height = oldMax - _yMin; }
        }

        public float xMax
        {
            get { return _xMin + _width; }
            set { _width = value - _xMin; }
        }

        public float yMax
        {
            get { return _yMin + _height; }
            set { _height = value - _yMin; }
        }

        public Vector2 min
        {
            get { return new Vector2(xMin, yMin); }
            set { xMin = value.x; yMin = value.y; }
        }

        public Vector2 max
        {
            get { return new Vector2(xMax, yMax); }
            set { xMax = value.x; yMax = value.y; }
        }

        /// <summary>
        /// Equality is exact; Unity's Rect also defines == and != operators (also exact) and
        /// members such as position, Contains and Overlaps, which this stub lacks.
        /// </summary>
        public bool Equals(Rect other) { return x.Equals(other.x) && y.Equals(other.y) && width.Equals(other.width) && height.Equals(other.height); }
        public override bool Equals(object other) { return other is Rect r && Equals(r); }
        public override int GetHashCode() { return HashCode.Combine(x, y, width, height); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
        }
    }
}
