/*
 * Defines a named point (Piece) and a pairing of a piece with an offset vector (PieceDistance),
 * which Parser ranks and prints.
 */
using System;

namespace Combo_Calculator
{
    class Piece
    {
        public String hint;
        public String index;
        public Vector3 location;
        /// <summary>
        /// This constructor wraps title in double quotes so the hint stays one CSV field; the
        /// Vector3 overload stores title unchanged.
        /// </summary>
        public Piece(String title, String hexValue, double x, double y, double z)
        {
            hint = "\"" + title + "\"";
            index = hexValue;
            location = new Vector3(x, y, z);
        }
        public Piece(String title, String hexValue, Vector3 spot)
        {
            hint = title;
            index = hexValue;
            location = spot;
        }

        /// <summary>
        /// Returns the offset vector this minus other, not a scalar distance; callers take its
        /// length or cross it.
        /// </summary>
        public Vector3 DistanceTo(Piece other)
        {
            return new Vector3(this.location.x - other.location.x, this.location.y - other.location.y, this.location.z - other.location.z);
        }

        /// <summary>
        /// Output such as "Foo",0x1234,{1,2,3}; the vector's own commas spread it across extra CSV
        /// columns.
        /// </summary>
        public override string ToString()
        {
            return (hint + "," + index + "," + location.ToString());
        }
    }

    class PieceDistance
    {
        public Piece piece;
        public Vector3 distance;
        public PieceDistance(Piece item, Vector3 space)
        {
            piece = item;
            distance = space;
        }
    }
}
