/*
 * Builds the three piece lists from level JSON files and a hint CSV. UserInput opens <name>_s.json
 * and/or <name>_u.json and takes a two-digit stage number from the name, accepting only a fixed
 * set of stages. It then loads the hint CSV into Hints, keyed by an integer id, before either JSON
 * file is read, because ReadPieces looks every spawned object's id up in Hints. GetID converts
 * each object into a piece id, or -1 for objects that are skipped. ReadPieces routes each id to a
 * list by its high byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Newtonsoft.Json;

namespace Combo_Calculator
{
    class SetFileParser : Parser
    {
        /// <summary>
        /// Either reader may remain null when its file fails to open; the rest of the code checks
        /// each one before use.
        /// </summary>
        private StreamReader setReader_s, setReader_u;
        private StreamReader hintReader;
        /// <summary>
        /// Keyed by the integer form of the byte-swapped hex id in the hint file. Add throws on a
        /// repeated id, and a spawned id with no entry makes Hints[id] throw in ReadPieces.
        /// </summary>
        private Dictionary<int, String> Hints = new Dictionary<int, string>();
        /// <summary>
        /// Two-digit number taken from path; it selects the object rules in GetID.
        /// </summary>
        private int stage;

        public override bool UserInput()
        {
            Console.WriteLine("Enter the name of the file to parse.");
            Program.input = Console.ReadLine();
            path = Program.input;

            try
            { setReader_s = new StreamReader(path + "_s.json"); }
            catch
            { Console.WriteLine("_s file read error."); }

            try
            { setReader_u = new StreamReader(path + "_u.json"); }
            catch
            { Console.WriteLine("_u file read error."); }

            // Loading continues with just one of the two files; it stops only when both failed.
            if (setReader_s == null && setReader_u == null)
            {
                Console.WriteLine("No valid files. Aborting.");
                return false;
            }

            // Obtain the stage number from the path.
            stage = Int32.Parse(path.Substring(path.IndexOf("set") + 5, 2));
            // The characters five past the first "set" in the name are parsed: for "set0016xyz"
            // they are "16". Names outside the listed stages are rejected and any opened readers
            // are closed.
            if(stage != 5 && stage != 7 && stage != 8 && stage != 16 && stage != 18
                && stage != 25 && stage != 26 && stage != 32 && stage != 44)
            {
                Console.WriteLine("Error! File is not a hunting stage.");
                setReader_s?.Close();
                setReader_u?.Close();
                return false;
            }

            Console.WriteLine("Enter the name of the hint file to parse.");
            Program.input = Console.ReadLine();
            // A failure here also closes the set readers, since ReadPieces will never run to close
            // them.
            try
            { hintReader = new StreamReader(Program.input + ".csv"); }
            catch
            {
                Console.WriteLine("Error reading file.");
                setReader_s?.Close();
                setReader_u?.Close();
                return false;
            }


            // Hints must be complete before ReadPieces runs, because ReadPieces indexes Hints for
            // every spawned object.
            ReadHints();

            if(setReader_s != null)
                ReadPieces(false);
            if (setReader_u != null)
                ReadPieces(true);

            return true;
        }

        private void ReadHints()
        {
            // Read the first line of the file so we can use the loop properly.
            String line = hintReader.ReadLine();

            while (line != null)
            {
                // Split the line into an array.
                String[] split = line.Split(',');
                // Same comma repair as the CSV parser, but reduced to two fields, name and hex id;
                // a line with fewer than two fields makes split[1] throw.
                while (split.Length > 2)
                {
                    // The string can have commas in the middle, and we would still need the line.
                    // Therefore, we need to fix all those out-of-sync indexes.
                    if (split[0][0] == '\"')
                        split[0] = split[0].Substring(1);
                    if (split[1][split[1].Length - 1] == '\"')
                        split[1] = split[1].Substring(0, split[1].Length - 1);

                    split[0] = split[0] + ", " + split[1].Substring(1);
                    for (int i = 1; i < split.Length - 1; i++)
                    {
                        split[i] = split[i + 1];
                    }
                    String[] temp = new String[split.Length - 1];
                    Array.Copy(split, temp, temp.Length);
                    split = temp;
                }

                // Switch endianness.
                String hexID = split[1].Substring(2);
                // Swaps the two byte pairs, so a field of "0x060A" becomes "0A06", parsed as hex
                // 2566, the same key ReadPieces computes for that piece.
                hexID = hexID.Substring(2) + hexID.Substring(0, 2);
                Hints.Add(Int32.Parse(hexID, System.Globalization.NumberStyles.HexNumber), split[0]);

                // Next line, please.
                line = hintReader.ReadLine();
            }
            hintReader.Close();
        }

        private void ReadPieces(Boolean uFile)
        {
            List<GameObj> objects;
            if (uFile)
            {
                // The whole file is read at once and the reader is closed immediately, so each
                // file is processed only once.
                objects = JsonConvert.DeserializeObject<List<GameObj>>(setReader_u.ReadToEnd());
                setReader_u.Close();
            }
            else
            {
                objects = JsonConvert.DeserializeObject<List<GameObj>>(setReader_s.ReadToEnd());
                setReader_s.Close();
            }
            
            foreach(GameObj obj in objects)
            {
                // Get the ID of the hinted piece.
                // We need to get this first because we ignore the non-spawned pieces.
                int id = GetID(obj);
                // GetID returns -1 for every object that does not produce a piece, so those
                // objects never reach the Hints lookup.
                if (id == -1) // -1 means the game won't spawn the piece at all.
                    continue;

                // Convert the piece ID to a byte-swapped four-digit hex string.
                String hexID = id.ToString("X");
                // Left-pads to four hex digits, so 0xA06 becomes "0A06". Ids above 0xFFFF are not
                // padded and would swap unevenly.
                for (int i = 4 - hexID.Length; i > 0; i--)
                    hexID = "0" + hexID;
                // The byte order is reversed to match the hint file: 2566 ("0A06") becomes
                // "0x060A".
                hexID = "0x" + hexID.Substring(2) + hexID.Substring(0, 2);
                // The high byte chooses the list. The value 10 comes from GetID's pieceNumber +
                // 2560 and goes into both Piece1s and Piece2s, and 9 or any value above 10 is
                // dropped.
                switch (id / 256)
                {
                    case 0:
                        Piece2s.Add(new Piece(Hints[id], hexID, obj.position.x, obj.position.y, obj.position.z));
                        break;
                    case 1:
                        Piece1s.Add(new Piece(Hints[id], hexID, obj.position.x, obj.position.y, obj.position.z));
                        break;
                    case 2:
                        Piece2s.Add(new Piece(Hints[id], hexID, obj.position.x, obj.position.y, obj.position.z));
                        break;
                    case 3:
                        Piece1s.Add(new Piece(Hints[id], hexID, obj.position.x, obj.position.y, obj.position.z));
                        break;
                    case 4:
                        Piece3s.Add(new Piece(Hints[id], hexID, obj.position.x, obj.position.y, obj.position.z));
                        break;
                    case 5:
                        Piece2s.Add(new Piece(Hints[id], hexID, obj.position.x, obj.position.y, obj.position.z));
                        break;
                    case 6:
                        // High byte 6 is kept only when the name ends in "2p"; high byte 8 is kept
                        // only when it does not.
                        if (path.Substring(path.Length - 2) == "2p")
                            Piece3s.Add(new Piece(Hints[id], hexID, obj.position.x, obj.position.y, obj.position.z));
                        break;
                    case 7:
                        Piece3s.Add(new Piece(Hints[id], hexID, obj.position.x, obj.position.y, obj.position.z));
                        break;
                    case 8:
                        if(path.Substring(path.Length - 2) != "2p")
                            Piece3s.Add(new Piece(Hints[id], hexID, obj.position.x, obj.position.y, obj.position.z));
                        break;
                    case 10:
                        Piece1s.Add(new Piece(Hints[id], hexID, obj.position.x, obj.position.y, obj.position.z));
                        Piece2s.Add(new Piece(Hints[id], hexID, obj.position.x, obj.position.y, obj.position.z));
                        break;
                    default:
                        break;
                }
            }
        }

        // Used to directly return the ID of an object.
        private int GetID(GameObj obj)
        {
            // Outside stage 7, an object whose id leaves 15 after division by 32768 carries its
            // piece id directly in rotation.x; this check is made before any stage-specific rule.
            if ((obj.id % 32768 == 15) && (stage != 7))
                return (int)obj.rotation.x;

            // The low byte of rotation.y; the value 255 is excluded in every branch below, so such
            // objects return -1.
            int pieceNumber = (int)obj.rotation.y % 256;
            // The if statements are granular and shouldn't overlap.
            switch (stage)
            {
                case 5:
                    if (obj.id == 79)
                        return (int)obj.rotation.x;
                    // Gives 1792 + ConvertFloat(attr2) - 1: a result of 1 yields 1792 (high byte
                    // 7, Piece3s), and a result of 0 yields 1791 (high byte 6, kept only for "2p"
                    // names).
                    if (obj.id == 36)
                        return (ConvertFloat(obj.attr2) - 1 + 1792);
                    // Objects matched here get pieceNumber + 2560, so rotation.y of 3 yields 2563,
                    // which is listed as both piece 1 and piece 2.
                    if (((obj.id == 11) || (obj.id == 29) || ((obj.id == 30) && ((ConvertFloat(obj.attr1) == 2) || (ConvertFloat(obj.attr1) == 4)))) &&
                        pieceNumber != 255)
                        return pieceNumber + 2560;
                    break;

                case 7:
                    if (obj.id == 14 || obj.id == 85)
                        return (int)obj.rotation.x;
                    if (((obj.id == 32) || ((obj.id == 33) && ((ConvertFloat(obj.attr1) == 2) || (ConvertFloat(obj.attr1) == 4))) || (obj.id == 34)) && pieceNumber != 255)
                        return pieceNumber + 2560;
                    break;

                case 8:
                    if ((obj.id >= 56) && (obj.id <= 58) && (pieceNumber != 255))
                        return pieceNumber + 2560;
                    break;

                case 16:
                    if (obj.id == 84)
                        return (int)obj.rotation.x;
                    if (((obj.id == 56) || (obj.id == 57) || (obj.id == 59) || (obj.id == 62)) && (pieceNumber != 255))
                        return pieceNumber + 2560;
                    break;

                case 18:
                    if (obj.id == 94)
                        return (int)obj.rotation.x;
                    if (((obj.id >= 57) && (obj.id <= 59) || (obj.id == 88)) && (pieceNumber != 255))
                        return pieceNumber + 2560;
                    break;

                case 25:
                    if (((obj.id == 55) || (obj.id == 56) || (obj.id == 59) || (obj.id == 82) || ((obj.id == 83) && ((ConvertFloat(obj.attr1) == 2) || (ConvertFloat(obj.attr1) == 4))) || (obj.id == 92)) && (pieceNumber != 255))
                        return pieceNumber + 2560;
                    break;

                case 26:
                    if (((obj.id >= 56) && (obj.id <= 58) || (obj.id == 79) || (obj.id == 80) || ((obj.id == 81) && ((ConvertFloat(obj.attr1) == 2) || (ConvertFloat(obj.attr1) == 4)))) && (pieceNumber != 255))
                        return pieceNumber + 2560;
                    break;

                case 32:
                    if (((obj.id == 56) || (obj.id == 58) || (obj.id == 60) || (obj.id == 92)) && (pieceNumber != 255))
                        return pieceNumber + 2560;
                    break;

                case 44:
                    if (((obj.id >= 55) && (obj.id <= 58) || (obj.id >= 89) && (obj.id <= 91)) && (pieceNumber != 255))
                        return pieceNumber + 2560;
                    break;
            }

            // Reached by any object that no branch for the current stage matched, including every
            // object in a stage with no case here.
            return -1;
        }

        /// <summary>
        /// Truncates the float to an int and maps four specific values to 1 through 4; any other
        /// value, including a truncated fractional one, yields 0.
        /// </summary>
        private int ConvertFloat(float flt)
        {
            switch((int)flt)
            {
                case 1065353216:
                    return 1;
                case 1073741824:
                    return 2;
                case 1077936128:
                    return 3;
                case 1082130432:
                    return 4;
                default:
                    return 0;
            }
        }
    }
}
