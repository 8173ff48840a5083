// Stand-in for Unity: UnityEngine.Matrix4x4 (what Transform.worldToLocalMatrix and its callers need).
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// No == or != operator is declared, so comparing two matrices with == does not compile here,
    /// whereas Unity's Matrix4x4 defines both; Equals falls back to the default struct comparison
    /// of fields.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public struct Matrix4x4
    {
        // mRC: row R, column C. Points are column vectors: p' = M * p.
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        public static Matrix4x4 identity =>
            new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };

        // Translation * Rotation * Scale.
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            float xx = q.x * q.x, yy = q.y * q.y, zz = q.z * q.z;
            float xy = q.x * q.y, xz = q.x * q.z, yz = q.y * q.z;
            float wx = q.w * q.x, wy = q.w * q.y, wz = q.w * q.z;
            var m = new Matrix4x4();
            m.m00 = (1f - 2f * (yy + zz)) * s.x;
            m.m01 = 2f * (xy - wz) * s.y;
            m.m02 = 2f * (xz + wy) * s.z;
            m.m03 = pos.x;
            m.m10 = 2f * (xy + wz) * s.x;
            m.m11 = (1f - 2f * (xx + zz)) * s.y;
            m.m12 = 2f * (yz - wx) * s.z;
            m.m13 = pos.y;
            m.m20 = 2f * (xz - wy) * s.x;
            m.m21 = 2f * (yz + wx) * s.y;
            m.m22 = (1f - 2f * (xx + yy)) * s.z;
            m.m23 = pos.z;
            m.m33 = 1f;
            return m;
        }

        /// <summary>
        /// Private here, while Unity's two-index indexer is public; Get and Set number the sixteen
        /// fields row by row, unlike Unity's public single-index indexer, which counts down each
        /// column.
        /// </summary>
        private float this[int row, int column]
        {
            get => Get(row * 4 + column);
            set => Set(row * 4 + column, value);
        }

        // General inverse (Gauss-Jordan with partial pivoting); a singular matrix gives all zeros, like Unity.
        public Matrix4x4 inverse
        {
            get
            {
                var a = new double[4, 8];
                for (int r = 0; r < 4; r++)
                {
                    for (int c = 0; c < 4; c++)
                        a[r, c] = this[r, c];
                    a[r, 4 + r] = 1.0;
                }
                for (int col = 0; col < 4; col++)
                {
                    int pivot = col;
                    for (int r = col + 1; r < 4; r++)
                        if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
                            pivot = r;
                    if (Math.Abs(a[pivot, col]) < 1e-12)
                        return new Matrix4x4();
                    if (pivot != col)
                        for (int c = 0; c < 8; c++)
                            (a[col, c], a[pivot, c]) = (a[pivot, c], a[col, c]);
                    double p = a[col, col];
                    for (int c = 0; c < 8; c++)
                        a[col, c] /= p;
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == col || a[r, col] == 0.0)
                            continue;
                        double f = a[r, col];
                        for (int c = 0; c < 8; c++)
                            a[r, c] -= f * a[col, c];
                    }
                }
                var result = new Matrix4x4();
                for (int r = 0; r < 4; r++)
                    for (int c = 0; c < 4; c++)
                        result[r, c] = (float)a[r, 4 + c];
                return result;
            }
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var m = new Matrix4x4();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
            return m;
        }

        // Transforms a point by the affine part (the bottom row is ignored).
        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(
                m00 * p.x + m01 * p.y + m02 * p.z + m03,
                m10 * p.x + m11 * p.y + m12 * p.z + m13,
                m20 * p.x + m21 * p.y + m22 * p.z + m23);
        }

        private float Get(int i)
        {
            switch (i)
            {
                case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
                case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
                case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
                case 12: return m30; case 13: return m31; case 14: return m32; case 15: return m33;
                default: throw new IndexOutOfRangeException("Invalid matrix index!");
            }
        }

        private void Set(int i, float v)
        {
            switch (i)
            {
                case 0: m00 = v; break; case 1: m01 = v; break; case 2: m02 = v; break; case 3: m03 = v; break;
                case 4: m10 = v; break; case 5: m11 = v; break; case 6: m12 = v; break; case 7: m13 = v; break;
                case 8: m20 = v; break; case 9: m21 = v; break; case 10: m22 = v; break; case 11: m23 = v; break;
                case 12: m30 = v; break; case 13: m31 = v; break; case 14: m32 = v; break; case 15: m33 = v; break;
                default: throw new IndexOutOfRangeException("Invalid matrix index!");
            }
        }
    }
}
