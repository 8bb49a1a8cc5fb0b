// Stand-in for the Unity engine: vectors, rotations and number helpers, worked out through System.Numerics.
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
        internal N.Vector3 n => new N.Vector3(x, y, z);

        public static Vector3 zero => new Vector3();
        public static Vector3 up => new Vector3(0, 1, 0);

        public float this[int i]
        {
            // Any index other than 0 or 1 reads or writes z here, unlike Unity, which throws for
            // indexes outside 0 to 2.
            get => i == 0 ? x : i == 1 ? y : z;
            set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
        }

        public float magnitude => n.Length();
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.n + b.n);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.n - b.n);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.n);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.n * d);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.n * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.n / d);

        public static float Dot(Vector3 a, Vector3 b) => N.Vector3.Dot(a.n, b.n);
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(N.Vector3.Cross(a.n, b.n));
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        /// <summary>The angle in degrees between two directions.</summary>
        public static float Angle(Vector3 from, Vector3 to)
        {
            float lengths = from.magnitude * to.magnitude;
            return lengths < 1e-10f ? 0 : (float)(System.Math.Acos(Mathf.Clamp(Dot(from, to) / lengths, -1, 1)) * 180 / System.Math.PI);
        }

        /// <summary>Turns the direction of a toward b and blends their lengths.</summary>
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp(t, 0, 1);
            Vector3 axis = Cross(a, b);
            if (axis.magnitude < 1e-6f) return a + (b - a) * t;
            var turn = N.Quaternion.CreateFromAxisAngle(axis.normalized.n, Angle(a, b) * t * (float)System.Math.PI / 180);
            return new Vector3(N.Vector3.Transform(a.normalized.n, turn)) * (a.magnitude + (b.magnitude - a.magnitude) * t);
        }

        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
        {
            return new Vector3(
                Mathf.SmoothDamp(current.x, target.x, ref currentVelocity.x, smoothTime),
                Mathf.SmoothDamp(current.y, target.y, ref currentVelocity.y, smoothTime),
                Mathf.SmoothDamp(current.z, target.z, ref currentVelocity.z, smoothTime));
        }

        public override string ToString() => System.FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    public struct Quaternion
    {
        internal N.Quaternion q;

        Quaternion(N.Quaternion q) { this.q = q; }

        public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

        /// <summary>Degrees about z, then x, then y.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            const float rad = (float)System.Math.PI / 180;
            return new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * rad, x * rad, z * rad));
        }

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

        /// <summary>The rotation whose z axis is forward and whose y axis leans toward upwards.</summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            // A zero forward gives identity silently here, while Unity also logs that the viewing
            // vector is zero.
            if (forward.magnitude < 1e-6f) return identity;
            N.Vector3 z = N.Vector3.Normalize(forward.n), x = N.Vector3.Cross(upwards.n, z);
            if (x.Length() < 1e-6f) x = N.Vector3.Cross(System.Math.Abs(z.X) < 0.9f ? N.Vector3.UnitX : N.Vector3.UnitY, z);
            x = N.Vector3.Normalize(x);
            N.Vector3 y = N.Vector3.Cross(z, x);
            var m = new N.Matrix4x4(x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, 0, 0, 0, 1);
            return new Quaternion(N.Quaternion.Normalize(N.Quaternion.CreateFromRotationMatrix(m)));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new Quaternion(N.Quaternion.Slerp(a.q, b.q, Mathf.Clamp(t, 0, 1)));
        public static Quaternion Inverse(Quaternion rotation) => new Quaternion(N.Quaternion.Inverse(rotation.q));

        /// <summary>b first, then a.</summary>
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
        public static Vector3 operator *(Quaternion rotation, Vector3 point) => new Vector3(N.Vector3.Transform(point.n, rotation.q));
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static float Abs(float f) => System.Math.Abs(f);

        /// <summary>Moves toward target like a critically damped spring that takes about smoothTime, never past it.</summary>
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
        {
            float deltaTime = Time.deltaTime;
            smoothTime = System.Math.Max(0.0001f, smoothTime);
            float omega = 2 / smoothTime, x = omega * deltaTime;
            float exp = 1 / (1 + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = current - target;
            float temp = (currentVelocity + omega * change) * deltaTime;
            currentVelocity = (currentVelocity - omega * temp) * exp;
            float output = target + (change + temp) * exp;
            if (target - current > 0 == output > target)
            {
                output = target;
                currentVelocity = deltaTime > 0 ? (output - target) / deltaTime : 0;
            }
            return output;
        }
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();
        public static int Range(int min, int max) => source.Next(min, max);
        /// <summary>
        /// Never returns max exactly here, unlike Unity, whose float Range includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)source.NextDouble() * (max - min);
    }
}
