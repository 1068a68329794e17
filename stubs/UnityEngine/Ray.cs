// Plain stand-in for the Unity engine's Ray: a start point and a unit direction.
namespace UnityEngine
{
    /// <summary>
    /// A half-line from origin along direction (kept at length 1).
    /// </summary>
    public struct Ray
    {
        private Vector3 _direction;

        /// <summary>A ray; the direction is normalized.</summary>
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            _direction = direction.normalized;
        }

        /// <summary>Start point.</summary>
        public Vector3 origin { get; set; }

        /// <summary>Unit direction.</summary>
        public Vector3 direction
        {
            get { return _direction; }
            set { _direction = value.normalized; }
        }

        /// <summary>The point the given distance along the ray.</summary>
        public Vector3 GetPoint(float distance)
        {
            return origin + _direction * distance;
        }

        public override string ToString()
        {
            return "Origin: " + origin + ", Dir: " + _direction;
        }
    }
}
