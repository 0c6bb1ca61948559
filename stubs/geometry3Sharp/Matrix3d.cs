// Stand-in for geometry3Sharp's g3.Matrix3d (not served): a 3x3 matrix built from three row or column vectors, with transpose and conversion to a quaternion.
using System;

namespace g3
{
    public struct Matrix3d
    {
        // Element [r, c] is m{r}{c}.
        private readonly double m00, m01, m02, m10, m11, m12, m20, m21, m22;

        /// <summary>Builds the matrix from three vectors: the rows when isRowMajor is true, else the columns.</summary>
        public Matrix3d(Vector3d v1, Vector3d v2, Vector3d v3, bool isRowMajor)
        {
            if (isRowMajor)
            {
                m00 = v1.x; m01 = v1.y; m02 = v1.z;
                m10 = v2.x; m11 = v2.y; m12 = v2.z;
                m20 = v3.x; m21 = v3.y; m22 = v3.z;
            }
            else
            {
                m00 = v1.x; m01 = v2.x; m02 = v3.x;
                m10 = v1.y; m11 = v2.y; m12 = v3.y;
                m20 = v1.z; m21 = v2.z; m22 = v3.z;
            }
        }

        internal Matrix3d(double m00, double m01, double m02, double m10, double m11, double m12, double m20, double m21, double m22)
        {
            this.m00 = m00; this.m01 = m01; this.m02 = m02;
            this.m10 = m10; this.m11 = m11; this.m12 = m12;
            this.m20 = m20; this.m21 = m21; this.m22 = m22;
        }

        public double this[int r, int c]
        {
            get
            {
                switch (r * 3 + c)
                {
                    case 0: return m00;
                    case 1: return m01;
                    case 2: return m02;
                    case 3: return m10;
                    case 4: return m11;
                    case 5: return m12;
                    case 6: return m20;
                    case 7: return m21;
                    case 8: return m22;
                    default: throw new IndexOutOfRangeException($"Matrix3d has no element [{r}, {c}].");
                }
            }
        }

        public Matrix3d Transpose()
        {
            return new Matrix3d(m00, m10, m20, m01, m11, m21, m02, m12, m22);
        }

        /// <summary>The unit quaternion of this rotation matrix (Shepperd's method: divides by the largest of w, x, y, z).</summary>
        public Quaterniond ToQuaternion()
        {
            double trace = m00 + m11 + m22;
            double w, x, y, z;
            if (trace > 0)
            {
                double s = 2 * Math.Sqrt(1 + trace); // s = 4w
                w = s / 4;
                x = (m21 - m12) / s;
                y = (m02 - m20) / s;
                z = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                double s = 2 * Math.Sqrt(1 + m00 - m11 - m22); // s = 4x
                w = (m21 - m12) / s;
                x = s / 4;
                y = (m01 + m10) / s;
                z = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                double s = 2 * Math.Sqrt(1 + m11 - m00 - m22); // s = 4y
                w = (m02 - m20) / s;
                x = (m01 + m10) / s;
                y = s / 4;
                z = (m12 + m21) / s;
            }
            else
            {
                double s = 2 * Math.Sqrt(1 + m22 - m00 - m11); // s = 4z
                w = (m10 - m01) / s;
                x = (m02 + m20) / s;
                y = (m12 + m21) / s;
                z = s / 4;
            }

            return Quaterniond.Normalized(x, y, z, w);
        }
    }
}
