/*
 * Holds the three piece lists that a subclass fills, and turns them into distance-ranked
 * combinations written as CSV lines to writer. For every piece 1, pieces 2 are ranked by
 * straight-line distance and only the farther half is kept. For each kept pair, pieces 3 are
 * ranked by the length of a cross product of offsets, and again only the upper half is kept. The
 * mode field chooses what is written along the way. Main sets mode, ids and writer after UserInput
 * succeeds, and GenerateCombos closes writer when it finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Combo_Calculator
{
    abstract class Parser
    {
        /// <summary>
        /// Filled only by a subclass's UserInput; GenerateCombos reads them and never changes them.
        /// </summary>
        protected List<Piece> Piece1s = new List<Piece>(), Piece2s = new List<Piece>(), Piece3s = new List<Piece>();
        /// <summary>
        /// Recognised values are -1 (raw dump) and 0 to 4; any other value walks the loops, writes
        /// nothing and still closes writer.
        /// </summary>
        public int mode;
        /// <summary>
        /// When true, every written hint is followed by a space and the piece's hex index.
        /// </summary>
        public bool ids;
        public string path;
        /// <summary>
        /// Must be open before GenerateCombos is called; every path through that method closes it,
        /// so the method can run only once per writer.
        /// </summary>
        public StreamWriter writer;

        public abstract Boolean UserInput();

        public void GenerateCombos()
        {
            // Mode -1 skips combining and writes each list under a heading, one Piece.ToString()
            // per line.
            if (mode == -1)
            {
                writer.WriteLine("PIECE 1");
                foreach(Piece p in Piece1s)
                    writer.WriteLine(p.ToString());

                writer.WriteLine("PIECE 2");
                foreach (Piece p in Piece2s)
                    writer.WriteLine(p.ToString());

                writer.WriteLine("PIECE 3");
                foreach (Piece p in Piece3s)
                    writer.WriteLine(p.ToString());

                writer.Close();

                return;
            }

            // Collects every surviving triple for mode 0, which writes them only after all loops
            // finish.
            List<Piece[]> list = new List<Piece[]>();
            // A single scratch array refilled on every iteration; anything stored must be copied
            // first.
            Piece[] combo = new Piece[3];
            // Both lists are rebuilt for each piece and cleared afterwards, because SortPieces
            // hands back a new list that would otherwise keep growing.
            List<PieceDistance> p1dist2 = new List<PieceDistance>(), p1dist3 = new List<PieceDistance>();
            // Records the piece-3 hints already written in mode 2 for the current piece 1, so each
            // appears once per piece 1; it is cleared after each piece 1.
            List<String> newHints = new List<String>();
            foreach (Piece p1 in Piece1s)
            {
                combo[0] = p1;

                // DistanceTo returns an offset vector, not a number; ranking uses its length.
                foreach (Piece p2 in Piece2s)
                    p1dist2.Add(new PieceDistance(p2, p1.DistanceTo(p2)));
                p1dist2 = SortPieces(p1dist2);

                // Mode 3 writes one row per piece 1 listing every piece 2 with its distance,
                // nearest first.
                if (mode == 3)
                {
                    writer.Write(p1.hint);
                    if (ids) writer.Write(" " + p1.index);
                    writer.Write(",");

                    foreach (PieceDistance q in p1dist2)
                    {
                        writer.Write(q.piece.hint);
                        if (ids) writer.Write(" " + q.piece.index);
                        writer.Write("," + q.distance.length + ",");
                    }

                    writer.WriteLine();
                }

                // Starting at Count/2 keeps the farther half: with 5 pieces 2, i runs over 2, 3
                // and 4, the three farthest. With a single piece 2, 1/2 is 0 and it is kept.
                for (int i = p1dist2.Count / 2; i < p1dist2.Count; i++)
                {
                    combo[1] = p1dist2[i].piece;

                    // Mode 1 writes each kept piece1–piece2 pair as a two-column row.
                    if (mode == 1)
                    {
                        writer.Write(p1.hint);
                        if (ids) writer.Write(" " + p1.index);
                        writer.Write("," + p1dist2[i].piece.hint);
                        if (ids) writer.Write(" " + p1dist2[i].piece.index);
                        writer.WriteLine();
                    }

                    // The cross product of the offsets from piece 3 to piece 1 and to piece 2 has
                    // a length equal to twice the area of the triangle the three points form.
                    // Collinear points give 0 and rank first.
                    foreach (Piece p3 in Piece3s)
                        p1dist3.Add(new PieceDistance(p3, p1.DistanceTo(p3).Cross(p1dist2[i].piece.DistanceTo(p3))));
                    p1dist3 = SortPieces(p1dist3);

                    // Mode 4 writes one row per kept pair, listing every piece 3 with its
                    // cross-product length, smallest first.
                    if (mode == 4)
                    {
                        writer.Write(p1.hint);
                        if (ids) writer.Write(" " + p1.index);
                        writer.Write("," + p1dist2[i].piece.hint);
                        if (ids) writer.Write(" " + p1dist2[i].piece.index);
                        writer.Write(",");

                        foreach (PieceDistance q in p1dist3)
                        {
                            writer.Write(q.piece.hint);
                            if (ids) writer.Write(" " + q.piece.index);
                            writer.Write("," + q.distance.length + ",");
                        }

                        writer.WriteLine();
                    }

                    // The same upper-half rule as for pieces 2 keeps the triangles with the larger
                    // areas.
                    for (int j = p1dist3.Count / 2; j < p1dist3.Count; j++)
                    {
                        combo[2] = p1dist3[j].piece;

                        // Mode 2 writes only piece 1 and piece 3, skipping a piece-3 hint already
                        // written for this piece 1.
                        if ((mode == 2) && !newHints.Contains(combo[2].hint))
                        {
                            writer.Write(combo[0].hint);
                            if (ids) writer.Write(" " + combo[0].index);
                            writer.Write("," + combo[2].hint);
                            if (ids) writer.Write(" " + combo[2].index);
                            writer.WriteLine();
                            newHints.Add(combo[2].hint);
                        }

                        // Copying is required because combo is overwritten on the next iteration;
                        // storing combo itself would leave every list entry holding the last
                        // triple.
                        Piece[] output = new Piece[3];
                        combo.CopyTo(output, 0);
                        list.Add(output);
                    }

                    p1dist3.Clear();
                }

                p1dist2.Clear();
                newHints.Clear();
            }

            // Mode 0 writes each stored triple as three hint columns, each followed by a comma.
            if (mode == 0)
            {
                foreach (Piece[] p in list)
                {
                    foreach (Piece q in p)
                    {
                        writer.Write(q.hint);
                        if (ids) writer.Write(" " + q.index);
                        writer.Write(",");
                    }

                    writer.WriteLine();
                }
            }

            writer.Close();
        }

        /// <summary>
        /// Returns a new list ordered by ascending distance length and leaves data untouched. It
        /// sorts the lengths alone, then for each length takes the first entry of data with that
        /// length that has not been taken yet. Entries with equal lengths therefore keep their
        /// input order: for lengths [5, 2, 5] the result is entry 1, entry 0, entry 2. The work
        /// grows with the square of the list size.
        /// </summary>
        public List<PieceDistance> SortPieces(List<PieceDistance> data)
        {
            // Start by creating a new List
            List<PieceDistance> output = new List<PieceDistance>();

            // Store all of the lengths in a separate list.
            List<double> lengths = new List<double>();
            foreach (PieceDistance q in data)
                lengths.Add(q.distance.length);
            // Sort the list.
            lengths.Sort();

            // Copy the pieces to the new list in the sorted order.
            foreach (double q in lengths)
            {
                foreach (PieceDistance r in data)
                {
                    // Contains compares references, since PieceDistance defines no equality; this
                    // is what lets a repeated length pick the next unused entry rather than the
                    // same one twice.
                    if (r.distance.length == q && !output.Contains(r))
                    {
                        output.Add(r);
                        break;
                    }
                }
            }

            return output;
        }
    }
}
