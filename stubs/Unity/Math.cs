// Stand-in for Unity's math types (Vector3, Vector2, Quaternion, Mathf, Color, Ray) and small engine enums,
// handing the vector and quaternion math on to System.Numerics.
using System;
using System.Globalization;
using N = System.Numerics;

namespace UnityEngine
{
    /// <summary>
    /// No == is defined here, unlike Unity's Vector3, which counts vectors within about 1e-5 of
    /// each other as equal.
    /// </summary>
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal N.Vector3 Num => new N.Vector3(x, y, z);
        internal static Vector3 Of(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

        public static Vector3 zero => default;
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);

        public float magnitude => Num.Length();
        public float sqrMagnitude => Num.LengthSquared();
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public void Normalize() => this = normalized;

        public static Vector3 operator +(Vector3 a, Vector3 b) => Of(a.Num + b.Num);
        public static Vector3 operator -(Vector3 a, Vector3 b) => Of(a.Num - b.Num);
        public static Vector3 operator *(Vector3 a, float d) => Of(a.Num * d);
        public static Vector3 operator *(float d, Vector3 a) => Of(a.Num * d);
        public static Vector3 operator /(Vector3 a, float d) => Of(a.Num / d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public static float Dot(Vector3 a, Vector3 b) => N.Vector3.Dot(a.Num, b.Num);
        public static Vector3 Cross(Vector3 a, Vector3 b) => Of(N.Vector3.Cross(a.Num, b.Num));
        public static Vector3 Scale(Vector3 a, Vector3 b) => Of(a.Num * b.Num);
        public static float Distance(Vector3 a, Vector3 b) => N.Vector3.Distance(a.Num, b.Num);

        public static float Angle(Vector3 from, Vector3 to)
        {
            float d = MathF.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
            return d < 1e-15f ? 0 : MathF.Acos(Math.Clamp(Dot(from, to) / d, -1f, 1f)) * Mathf.Rad2Deg;
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Quaternion
    {
        private N.Quaternion _q;

        private static Quaternion Of(N.Quaternion q) => new Quaternion { _q = q };

        public static Quaternion identity => Of(N.Quaternion.Identity);

        // Unity's order: z, then x, then y, as System.Numerics' roll, pitch and yaw.
        public static Quaternion Euler(float x, float y, float z) =>
            Of(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion AngleAxis(float angle, Vector3 axis) =>
            Of(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis.Num), angle * Mathf.Deg2Rad));

        /// <summary>
        /// A zero forward is not caught here, whereas Unity's LookRotation logs it and returns the
        /// identity.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            var f = forward.normalized;
            var r = Vector3.Cross(upwards, f).normalized;
            var u = Vector3.Cross(f, r);
            return Of(N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(
                r.x, r.y, r.z, 0, u.x, u.y, u.z, 0, f.x, f.y, f.z, 0, 0, 0, 0, 1)));
        }

        public static Quaternion Inverse(Quaternion rotation) => Of(N.Quaternion.Inverse(rotation._q));

        public static Quaternion operator *(Quaternion a, Quaternion b) => Of(a._q * b._q);
        public static Vector3 operator *(Quaternion rotation, Vector3 point) => Vector3.Of(N.Vector3.Transform(point.Num, rotation._q));

        public Vector3 eulerAngles
        {
            get
            {
                Vector3 f = this * Vector3.forward, u = this * Vector3.up, r = this * Vector3.right;
                float Deg(float radians) => (radians * Mathf.Rad2Deg + 360) % 360;
                return new Vector3(Deg(MathF.Asin(-Math.Clamp(f.y, -1f, 1f))), Deg(MathF.Atan2(f.x, f.z)), Deg(MathF.Atan2(r.y, u.y)));
            }
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180, Rad2Deg = 180 / MathF.PI;

        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    /// <summary>
    /// Only Escape is defined here of Unity's key codes.
    /// </summary>
    public enum KeyCode { Escape }

    public enum Space { World, Self }

    public enum CursorLockMode { None, Locked, Confined }
}
