// Stand-in for UnityEngine.Rect and UnityEngine.Bounds (Unity engine): 2D rectangles and axis-aligned boxes.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public Rect(Vector2 position, Vector2 size)
            : this(position.x, position.y, size.x, size.y)
        {
        }

        public float x { get => _x; set => _x = value; }
        public float y { get => _y; set => _y = value; }
        public float width { get => _width; set => _width = value; }
        public float height { get => _height; set => _height = value; }

        public Vector2 position
        {
            get => new Vector2(_x, _y);
            set
            {
                _x = value.x;
                _y = value.y;
            }
        }

        public Vector2 size
        {
            get => new Vector2(_width, _height);
            set
            {
                _width = value.x;
                _height = value.y;
            }
        }

        public Vector2 center
        {
            get => new Vector2(_x + _width / 2f, _y + _height / 2f);
            set
            {
                _x = value.x - _width / 2f;
                _y = value.y - _height / 2f;
            }
        }

        public float xMin
        {
            // With a negative width this gives the smaller of the two edges, whereas Unity's xMin
            // just returns x; the two agree only while width is not negative.
            get => Math.Min(_x, _x + _width);
            set
            {
                float old = xMax;
                _x = value;
                _width = old - _x;
            }
        }

        public float yMin
        {
            get => Math.Min(_y, _y + _height);
            set
            {
                float old = yMax;
                _y = value;
                _height = old - _y;
            }
        }

        public float xMax
        {
            // With a negative width this gives the larger edge, whereas Unity's xMax is always x +
            // width.
            get => Math.Max(_x, _x + _width);
            set => _width = value - _x;
        }

        public float yMax
        {
            get => Math.Max(_y, _y + _height);
            set => _height = value - _y;
        }

        public Vector2 min
        {
            get => new Vector2(xMin, yMin);
            set
            {
                xMin = value.x;
                yMin = value.y;
            }
        }

        public Vector2 max
        {
            get => new Vector2(xMax, yMax);
            set
            {
                xMax = value.x;
                yMax = value.y;
            }
        }

        /// <summary>
        /// The bounds are ordered first, so a rectangle with a negative width or height still
        /// contains points here, whereas Unity's one-argument Contains returns false for them.
        /// </summary>
        public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        public bool Contains(Vector3 point) => Contains((Vector2)point);

        public bool Equals(Rect other) => _x == other._x && _y == other._y && _width == other._width && _height == other._height;
        public override bool Equals(object obj) => obj is Rect other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(_x, _y, _width, _height);
        public override string ToString() => $"(x:{_x:F2}, y:{_y:F2}, width:{_width:F2}, height:{_height:F2})";
    }

    [Serializable]
    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 _center;
        private Vector3 _extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            _center = center;
            _extents = size * 0.5f;
        }

        public Vector3 center { get => _center; set => _center = value; }
        public Vector3 extents { get => _extents; set => _extents = value; }
        public Vector3 size { get => _extents * 2f; set => _extents = value * 0.5f; }
        public Vector3 min { get => _center - _extents; set => SetMinMax(value, max); }
        public Vector3 max { get => _center + _extents; set => SetMinMax(min, value); }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            _extents = (max - min) * 0.5f;
            _center = min + _extents;
        }

        public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.min);
            Encapsulate(bounds.max);
        }

        public bool Equals(Bounds other) => _center.Equals(other._center) && _extents.Equals(other._extents);
        public override bool Equals(object obj) => obj is Bounds other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(_center, _extents);
        public override string ToString() => $"Center: {_center}, Extents: {_extents}";
    }
}
