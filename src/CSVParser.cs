/*
 * Reads a user-named CSV file of hint rows and sorts each usable row into the inherited Piece1s,
 * Piece2s and Piece3s lists, which GenerateCombos later combines. UserInput opens the file and
 * records its base name in path, which Main uses as the default output name. It then calls
 * ReadPieces, which consumes the whole reader and closes it. UserInput must therefore succeed
 * before GenerateCombos is called.
 */
using System;
using System.IO;

namespace Combo_Calculator
{
    class CSVParser : Parser
    {
        /// <summary>
        /// Opened by UserInput and closed by ReadPieces once end of file is reached; it is not
        /// reopened, so ReadPieces can only be run once per instance.
        /// </summary>
        private StreamReader reader;

        public override bool UserInput()
        {
            Console.WriteLine("Enter the name of the file to parse.");
            // The name is typed without an extension and shared through the static Program.input;
            // ".csv" is appended when the file is opened.
            Program.input = Console.ReadLine();
            // Any failure to open the file is caught and reported as false, which makes Main stop
            // before asking for an output file.
            try
            { reader = new StreamReader(Program.input + ".csv"); }
            catch
            {
                Console.WriteLine("Error reading file.");
                return false;
            }

            // path is set only after a successful open, so it always names a file that was
            // actually found.
            path = Program.input;

            ReadPieces();

            return true;
        }

        private void ReadPieces()
        {
                // Every line is treated as data, including a header row; a header survives only if
                // it has at least five fields and ends its second field in one of the switch
                // characters.
                String line = reader.ReadLine();

                while (line != null)
                {
                    // Split the line into an array.
                    String[] split = line.Split(',');

                    // If the spit array doesn't have enough stuff, we don't need the line.
                    if (split.Length >= 5)
                    {
                        // The string can have commas in the middle, and we would still need the line.
                        // Therefore, we need to fix all those out-of-sync indexes.
                        while (split.Length > 5)
                        {
                            // A quoted name such as "Foo, bar",0x1234,1,2,3 splits into six
                            // fields: "Foo and  bar" and the rest. The opening quote is stripped
                            // from the first fragment and the closing quote from the second. Each
                            // pass merges one extra comma back in until exactly five fields
                            // remain.
                            if (split[0][0] == '\"')
                                split[0] = split[0].Substring(1);
                            if (split[1][split[1].Length-1] == '\"')
                                split[1] = split[1].Substring(0, split[1].Length-1);

                            // Substring(1) drops the first character of the second fragment, the
                            // space after the comma, because the join already inserts ", "; so
                            // "Foo" and " bar" become "Foo, bar".
                            split[0] = split[0] + ", " + split[1].Substring(1);
                            // Shifting every later field one slot left and then trimming the last
                            // slot removes the fragment that was just merged.
                            for(int i = 1; i < split.Length-1; i++)
                            {
                                split[i] = split[i + 1];
                            }
                            String[] temp = new String[split.Length-1];
                            Array.Copy(split, temp, temp.Length);
                            split = temp;
                        }

                        // The row is routed by the last character of its second field: "0x1234"
                        // ends in '4' and goes to Piece3s. 'A' goes to both Piece1s and Piece2s,
                        // while '6' and any other character drop the row. Double.Parse throws on a
                        // non-numeric coordinate, and that exception escapes UserInput.
                        switch(split[1][split[1].Length-1])
                        {
                            case '0':
                                Piece2s.Add(new Piece(split[0], split[1], Double.Parse(split[2]), Double.Parse(split[3]), Double.Parse(split[4])));
                                break;
                            case '1':
                                Piece1s.Add(new Piece(split[0], split[1], Double.Parse(split[2]), Double.Parse(split[3]), Double.Parse(split[4])));
                                break;
                            case '2':
                                Piece2s.Add(new Piece(split[0], split[1], Double.Parse(split[2]), Double.Parse(split[3]), Double.Parse(split[4])));
                                break;
                            case '3':
                                Piece1s.Add(new Piece(split[0], split[1], Double.Parse(split[2]), Double.Parse(split[3]), Double.Parse(split[4])));
                                break;
                            case '4':
                                Piece3s.Add(new Piece(split[0], split[1], Double.Parse(split[2]), Double.Parse(split[3]), Double.Parse(split[4])));
                                break;
                            case '5':
                                Piece2s.Add(new Piece(split[0], split[1], Double.Parse(split[2]), Double.Parse(split[3]), Double.Parse(split[4])));
                                break;
                            case '6':
                                break;
                            case '7':
                                Piece3s.Add(new Piece(split[0], split[1], Double.Parse(split[2]), Double.Parse(split[3]), Double.Parse(split[4])));
                                break;
                            case '8':
                                Piece3s.Add(new Piece(split[0], split[1], Double.Parse(split[2]), Double.Parse(split[3]), Double.Parse(split[4])));
                                break;
                            case 'A':
                                Piece1s.Add(new Piece(split[0], split[1], Double.Parse(split[2]), Double.Parse(split[3]), Double.Parse(split[4])));
                                Piece2s.Add(new Piece(split[0], split[1], Double.Parse(split[2]), Double.Parse(split[3]), Double.Parse(split[4])));
                                break;
                            default:
                                break;
                        }
                    }

                    // Next line, please.
                    line = reader.ReadLine();
                }
                // Closed only after the loop reaches end of file.
                reader.Close();
        }
    }
}
