/*
 * A mutable double-precision 3D point used for piece locations, offsets and cross products.
 */
using System;

namespace Combo_Calculator
{
    struct Vector3
    {
        public double x, y, z;

        public Vector3(double xPos, double yPos, double zPos)
        {
            x = xPos;
            y = yPos;
            z = zPos;
        }

        /// <summary>
        /// Returns this × other; for example, (1,0,0) crossed with (0,1,0) gives (0,0,1).
        /// </summary>
        public Vector3 Cross(Vector3 other)
        {
            Vector3 crossed = new Vector3();

            crossed.x = other.z * this.y - other.y * this.z;
            crossed.y = other.x * this.z - other.z * this.x;
            crossed.z = other.y * this.x - other.x * this.y;

            return crossed;
        }

        public override string ToString()
        {
            return ("{" + x + "," + y + "," + z + "}");
        }

        /// <summary>
        /// Euclidean length computed each time it is read: (3,4,0) gives 5.
        /// </summary>
        public double length
        {
            get
            {
                return Math.Pow(Math.Pow(x, 2) + Math.Pow(y, 2) + Math.Pow(z, 2), 0.5);
            }
        }
    }
}
