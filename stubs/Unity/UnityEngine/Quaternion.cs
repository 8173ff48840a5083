// Stand-in for Unity: UnityEngine.Quaternion (only what the game and the Transform stand-in call).
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        // Angles in degrees; like Unity, the rotation turns about z first, then x, then y.
        public static Quaternion Euler(float x, float y, float z)
        {
            return AxisAngle(0f, 1f, 0f, y) * AxisAngle(1f, 0f, 0f, x) * AxisAngle(0f, 0f, 1f, z);
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        // Angles in degrees in [0, 360), in the z-x-y order Euler uses.
        public Vector3 eulerAngles
        {
            get
            {
                double qx = x, qy = y, qz = z, qw = w;
                double xx = qx * qx, yy = qy * qy, zz = qz * qz;
                double m02 = 2.0 * (qx * qz + qw * qy), m22 = 1.0 - 2.0 * (xx + yy);
                double m12 = 2.0 * (qy * qz - qw * qx);
                double m10 = 2.0 * (qx * qy + qw * qz), m11 = 1.0 - 2.0 * (xx + zz);
                double m00 = 1.0 - 2.0 * (yy + zz), m01 = 2.0 * (qx * qy - qw * qz);
                double cosX = Math.Sqrt(m02 * m02 + m22 * m22);
                double ax = Math.Atan2(-m12, cosX), ay, az;
                if (cosX > 1e-6)
                {
                    ay = Math.Atan2(m02, m22);
                    az = Math.Atan2(m10, m11);
                }
                else
                {
                    // Gimbal lock (x at +-90): z is folded into y.
                    ay = Math.Atan2(-m12 > 0 ? m01 : -m01, m00);
                    az = 0.0;
                }
                return new Vector3(Degrees(ax), Degrees(ay), Degrees(az));
            }
        }

        public static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n <= 0f)
                return identity;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        // Composition: (a * b) applies b first, then a.
        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        // Rotates the point: v' = q v q^-1 (q is assumed to be a unit quaternion).
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // t = 2 * cross(q.xyz, v); v' = v + w * t + cross(q.xyz, t)
            float tx = 2f * (q.y * v.z - q.z * v.y);
            float ty = 2f * (q.z * v.x - q.x * v.z);
            float tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(
                v.x + q.w * tx + (q.y * tz - q.z * ty),
                v.y + q.w * ty + (q.z * tx - q.x * tz),
                v.z + q.w * tz + (q.x * ty - q.y * tx));
        }

        private static float Degrees(double radians)
        {
            double d = radians * 180.0 / Math.PI % 360.0;
            if (d < 0.0)
                d += 360.0;
            return d >= 359.99995 ? 0f : (float)d;
        }

        private static Quaternion AxisAngle(float ax, float ay, float az, float degrees)
        {
            double half = degrees * Math.PI / 360.0;
            float s = (float)Math.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(half));
        }

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
    }
}
