// Stand-in for the Unity engine: Quaternion value type (plain maths, written from what src/ calls).
using System;

namespace UnityEngine
{
    // Rotation quaternion (x, y, z imaginary part, w real part). Euler angles are in degrees and
    // are applied Z first, then X, then Y (q = qY * qX * qZ).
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

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * Math.PI / 360.0, hy = y * Math.PI / 360.0, hz = z * Math.PI / 360.0;
            double sx = Math.Sin(hx), cx = Math.Cos(hx);
            double sy = Math.Sin(hy), cy = Math.Cos(hy);
            double sz = Math.Sin(hz), cz = Math.Cos(hz);
            // qY * qX * qZ with qX = (sx,0,0,cx), qY = (0,sy,0,cy), qZ = (0,0,sz,cz), expanded.
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        // Euler angles in degrees, each in 0..360, such that Euler(eulerAngles) gives this rotation.
        public Vector3 eulerAngles
        {
            get
            {
                double qx = x, qy = y, qz = z, qw = w;
                double n = qx * qx + qy * qy + qz * qz + qw * qw;
                if (n < 1e-20) return new Vector3(0f, 0f, 0f);
                double s = 2.0 / n;
                // Rotation matrix entries needed (R = Ry * Rx * Rz).
                double m00 = 1 - s * (qy * qy + qz * qz);
                double m02 = s * (qx * qz + qy * qw);
                double m10 = s * (qx * qy + qz * qw);
                double m11 = 1 - s * (qx * qx + qz * qz);
                double m12 = s * (qy * qz - qx * qw);
                double m20 = s * (qx * qz - qy * qw);
                double m22 = 1 - s * (qx * qx + qy * qy);

                double sinX = -m12;
                if (sinX > 1) sinX = 1; else if (sinX < -1) sinX = -1;
                double ax, ay, az;
                // atan2 keeps x accurate near +-90 degrees, where asin loses precision.
                ax = Math.Atan2(sinX, Math.Sqrt(m02 * m02 + m22 * m22));
                if (Math.Sqrt(m02 * m02 + m22 * m22) > 1e-6)
                {
                    ay = Math.Atan2(m02, m22);
                    az = Math.Atan2(m10, m11);
                }
                else
                {
                    // Gimbal lock: only y - z (or y + z) is defined; z is set to 0.
                    ay = Math.Atan2(-m20, m00);
                    az = 0;
                }
                return new Vector3(ToDegrees360(ax), ToDegrees360(ay), ToDegrees360(az));
            }
        }

        private static float ToDegrees360(double radians)
        {
            double d = radians * 180.0 / Math.PI;
            d %= 360.0;
            if (d < 0) d += 360.0;
            // Rounding noise next to 0 or 360 is reported as 0.
            if (d < 1e-5 || d > 360.0 - 1e-5) return 0f;
            float f = (float)d;
            return f >= 360f ? 0f : f;
        }

        // Rotation whose local +Z points along forward and whose local +Y is as close to up
        // (world Y) as possible.
        public static Quaternion LookRotation(Vector3 forward)
        {
            double fx = forward.x, fy = forward.y, fz = forward.z;
            double fl = Math.Sqrt(fx * fx + fy * fy + fz * fz);
            if (fl < 1e-12) return identity;
            fx /= fl; fy /= fl; fz /= fl;

            // right = up x forward, with up = (0, 1, 0).
            double rx = fz, ry = 0, rz = -fx;
            double rl = Math.Sqrt(rx * rx + rz * rz);
            if (rl < 1e-9)
            {
                // Looking straight up or down: keep right = +X.
                rx = 1; ry = 0; rz = 0;
            }
            else
            {
                rx /= rl; rz /= rl;
            }
            // up = forward x right.
            double ux = fy * rz - fz * ry;
            double uy = fz * rx - fx * rz;
            double uz = fx * ry - fy * rx;

            // Matrix with columns right, up, forward -> quaternion.
            double m00 = rx, m01 = ux, m02 = fx;
            double m10 = ry, m11 = uy, m12 = fy;
            double m20 = rz, m21 = uz, m22 = fz;
            double trace = m00 + m11 + m22;
            double qx, qy, qz, qw;
            if (trace > 0)
            {
                double s = Math.Sqrt(trace + 1.0) * 2;
                qw = 0.25 * s;
                qx = (m21 - m12) / s;
                qy = (m02 - m20) / s;
                qz = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2;
                qw = (m21 - m12) / s;
                qx = 0.25 * s;
                qy = (m01 + m10) / s;
                qz = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2;
                qw = (m02 - m20) / s;
                qx = (m01 + m10) / s;
                qy = 0.25 * s;
                qz = (m12 + m21) / s;
            }
            else
            {
                double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2;
                qw = (m10 - m01) / s;
                qx = (m02 + m20) / s;
                qy = (m12 + m21) / s;
                qz = 0.25 * s;
            }
            return new Quaternion((float)qx, (float)qy, (float)qz, (float)qw);
        }

        // The opposite rotation (conjugate over squared length).
        public static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n <= 0f) return new Quaternion(0f, 0f, 0f, 0f);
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

        // Rotates the vector v by the (unit) quaternion q.
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // v' = v + 2w (u x v) + 2 u x (u x v), u = (x, y, z).
            float tx = 2f * (q.y * v.z - q.z * v.y);
            float ty = 2f * (q.z * v.x - q.x * v.z);
            float tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(
                v.x + q.w * tx + (q.y * tz - q.z * ty),
                v.y + q.w * ty + (q.z * tx - q.x * tz),
                v.z + q.w * tz + (q.x * ty - q.y * tx));
        }

        // Approximate equality: same rotation when the dot product is within 1e-6 of 1.
    }
}
