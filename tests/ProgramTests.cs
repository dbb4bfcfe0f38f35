/*
 * Drives the console program end to end: each test builds a temporary folder of input files,
 * starts the program there, feeds it a script of answers, then checks the CSV it wrote or its
 * final console line. Folder must run before Run, because the program reads its inputs from the
 * working directory that Run gives it. Lines and Names flatten a written file into one
 * space-separated string, so a whole file can be compared with one expected literal.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Combo_Calculator.Tests
{
    /// <summary>
    /// Each test runs the built program as its user does: a new process in a fresh folder of small
    /// input files, with the answers typed on standard input.
    /// </summary>
    public class ProgramTests
    {
        // Piece 1s A and G, piece 2s B, C and D, piece 3s E and F.
        const string Pieces = "A,0x0001,0,0,0\nG,0x0003,10,0,0\nB,0x0000,1,0,0\nC,0x0002,2,0,0\nD,0x0005,3,0,0\nE,0x0004,0,1,0\nF,0x0007,0,0,5\n";

        // Hint names for the set-file tests: G0 to G10 carry the IDs 0x0000 to 0x0A00, and S the
        // ID 0x0702; each written with its bytes swapped.
        static readonly string Hints = "S,0x0207\n" + string.Concat(Enumerable.Range(0, 11).Select(g => $"G{g},0x00{g:X2}\n"));

        static string Folder(params (string name, string text)[] files)
        {
            // Every call gets a new, uniquely named directory, so tests never see each other's
            // files even when run in parallel.
            string dir = Directory.CreateTempSubdirectory("combo").FullName;
            // The names are relative, so "pieces.csv" lands inside dir, where the program will
            // look for it.
            foreach (var (name, text) in files)
                File.WriteAllText(Path.Combine(dir, name), text);
            return dir;
        }

        // Starts the program in dir, types the answers and returns the console's last line.
        static string Run(string dir, string answers)
        {
            // The program is the Combo_Calculator.dll beside the test assembly, run through
            // dotnet; WorkingDirectory makes every file name typed in the answers resolve inside
            // dir.
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Combo_Calculator.dll"))
            { WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true };
            using Process program = Process.Start(start);
            program.StandardInput.Write(answers);
            // Closing standard input gives the program end of input, so a prompt beyond the script
            // reads null instead of waiting forever.
            program.StandardInput.Close();
            // Reading all output before WaitForExit keeps the pipe drained; waiting first could
            // stall once the program filled its output buffer.
            string output = program.StandardOutput.ReadToEnd();
            program.WaitForExit();
            // For example, "Type?\r\nInvalid type.\r\n" trims and splits to two lines, and the
            // second Trim strips the stray \r from the last, leaving "Invalid type.".
            return output.Trim().Split('\n').Last().Trim();
        }

        /// <summary>
        /// A file with the lines "A","C" and "A","D" becomes "A","C" "A","D", which is how the
        /// expected strings are written.
        /// </summary>
        static string Lines(string dir, string file) => string.Join(" ", File.ReadAllLines(Path.Combine(dir, file)));

        // The names of a mode -1 dump with the group headers, in order.
        static string Names(string dir, string file) =>
            string.Join(" ", File.ReadAllLines(Path.Combine(dir, file)).Select(line => line.Split(',')[0].Trim('"')));

        /// <summary>
        /// The expected dump groups pieces by the index's last hex digit: 1, 3 and A under piece 1;
        /// 0, 2, 5 and A under piece 2; 4, 7 and 8 under piece 3. So Ten appears twice, Six appears
        /// nowhere, Short is dropped for having too few fields, and the quoted name keeps its
        /// commas.
        /// </summary>
        [Fact]
        public void Csv_dump_sorts_pieces_by_last_index_character()
        {
            string dir = Folder(("pieces.csv", "\"Hat, red, big\",0x0001,1,2,3\nZero,0x0100,0,0,0\nTwo,0x0002,0,0,0\nThree,0x0003,0,0,0\n" +
                "Four,0x0004,0,0,0\nFive,0x0005,0,0,0\nSix,0x0006,0,0,0\nSeven,0x0007,0,0,0\nEight,0x0008,0,0,0\nTen,0x000A,0,0,0\nShort,0x0001,0\n"));
            // The input name is typed without its .csv extension, and the output name out becomes
            // out.csv.
            Run(dir, "csv\npieces\nout\n-1\nY\n");
            Assert.Equal("PIECE 1 \"Hat, red, big\",0x0001,{1,2,3} \"Three\",0x0003,{0,0,0} \"Ten\",0x000A,{0,0,0} " +
                "PIECE 2 \"Zero\",0x0100,{0,0,0} \"Two\",0x0002,{0,0,0} \"Five\",0x0005,{0,0,0} \"Ten\",0x000A,{0,0,0} " +
                "PIECE 3 \"Four\",0x0004,{0,0,0} \"Seven\",0x0007,{0,0,0} \"Eight\",0x0008,{0,0,0}", Lines(dir, "out.csv"));
        }

        /// <summary>
        /// In the mode 3 row each number is the gap between the pieces' first values, so G 10 and D
        /// 3 give 7. In mode 4 the E and F numbers are that gap times E's second value 1 and F's
        /// third value 5, so A and D give 3 and 15. The empty mode lists the same triples as mode
        /// 0.
        /// </summary>
        [Theory]
        [InlineData("0", "y", """ "A","C","F", "A","D","F", "G","C","F", "G","B","F", """)]
        [InlineData("", "Y", """ "A" 0x0001,"C" 0x0002,"F" 0x0007, "A" 0x0001,"D" 0x0005,"F" 0x0007, "G" 0x0003,"C" 0x0002,"F" 0x0007, "G" 0x0003,"B" 0x0000,"F" 0x0007, """)]
        [InlineData("1", "Y", """ "A" 0x0001,"C" 0x0002 "A" 0x0001,"D" 0x0005 "G" 0x0003,"C" 0x0002 "G" 0x0003,"B" 0x0000 """)]
        [InlineData("2", "Y", """ "A" 0x0001,"F" 0x0007 "G" 0x0003,"F" 0x0007 """)]
        [InlineData("3", "Y", """ "A" 0x0001,"B" 0x0000,1,"C" 0x0002,2,"D" 0x0005,3, "G" 0x0003,"D" 0x0005,7,"C" 0x0002,8,"B" 0x0000,9, """)]
        [InlineData("4", "Y", """ "A" 0x0001,"C" 0x0002,"E" 0x0004,2,"F" 0x0007,10, "A" 0x0001,"D" 0x0005,"E" 0x0004,3,"F" 0x0007,15, "G" 0x0003,"C" 0x0002,"E" 0x0004,8,"F" 0x0007,40, "G" 0x0003,"B" 0x0000,"E" 0x0004,9,"F" 0x0007,45, """)]
        public void Modes_write_their_combos_pairs_and_tables(string mode, string ids, string expected)
        {
            // The same seven-piece file backs every row, so only the mode and the final answer
            // change the output.
            string dir = Folder(("pieces.csv", Pieces));
            Run(dir, $"csv\npieces\nout\n{mode}\n{ids}\n");
            // A raw string literal cannot open or close on a quote, so each expected value is
            // padded with spaces that Trim removes.
            Assert.Equal(expected.Trim(), Lines(dir, "out.csv"));
        }

        [Theory]
        [InlineData("", "pieces.csv")]
        [InlineData("result", "result.csv")]
        public void Output_name_defaults_to_the_input_name(string answer, string written)
        {
            // With an empty answer the output is named after the input, so the result overwrites
            // the pieces.csv it was read from.
            string dir = Folder(("pieces.csv", Pieces));
            Run(dir, $"csv\npieces\n{answer}\n1\nn\n");
            Assert.Equal("\"A\",\"C\" \"A\",\"D\" \"G\",\"C\" \"G\",\"B\"", Lines(dir, written));
        }

        /// <summary>
        /// With s alone, y 256 yields G10 under pieces 1 and 2, and y 511 is skipped. The u file's
        /// x 256 gives ID 0x0100, which is G1.
        /// </summary>
        [Theory]
        [InlineData(true, false, "PIECE 1 G10 PIECE 2 G10 PIECE 3")]
        [InlineData(false, true, "PIECE 1 G1 PIECE 2 PIECE 3")]
        [InlineData(true, true, "PIECE 1 G10 G1 PIECE 2 G10 PIECE 3")]
        public void Setfile_reads_s_u_or_both(bool s, bool u, string expected)
        {
            string dir = Folder(("hints.csv", Hints));
            // The piece number is the low byte of rotation.y, and 255 marks a piece never spawned.
            if (s) File.WriteAllText(Path.Combine(dir, "set0016_s.json"), """[{"object":57,"rotation":{"y":256}},{"object":57,"rotation":{"y":511}}]""");
            // Only the flagged files exist, so the rows check each file alone and both merged,
            // with the s entries listed first.
            if (u) File.WriteAllText(Path.Combine(dir, "set0016_u.json"), """[{"object":15,"rotation":{"x":256}}]""");
            // The output-name answer is empty, so the output is named after the set, set0016.csv.
            Run(dir, "setfile\nset0016\nhints\n\n-1\nn\n");
            Assert.Equal(expected, Names(dir, "set0016.csv"));
        }

        // Objects have a zero rotation, so a hint ID taken from rotation.x is G0 and a piece number
        // gives G10; "id=k" sets attr1 and attr2 to the float bit pattern of k.
        [Theory]
        [InlineData(5, "15 79 11 29 30 30=2 30=4 36=3", "PIECE 1 G10 G10 G10 G10 PIECE 2 G0 G0 G10 G10 G10 G10 PIECE 3 S")]
        [InlineData(7, "15 14 85 32 33 33=4 34", "PIECE 1 G10 G10 G10 PIECE 2 G0 G0 G10 G10 G10 PIECE 3")]
        [InlineData(8, "15 57 59", "PIECE 1 G10 PIECE 2 G0 G10 PIECE 3")]
        [InlineData(16, "15 84 56 57 59 62 58", "PIECE 1 G10 G10 G10 G10 PIECE 2 G0 G0 G10 G10 G10 G10 PIECE 3")]
        [InlineData(18, "15 94 58 88 60", "PIECE 1 G10 G10 PIECE 2 G0 G0 G10 G10 PIECE 3")]
        [InlineData(25, "15 55 56 59 82 83 83=2 92", "PIECE 1 G10 G10 G10 G10 G10 G10 PIECE 2 G0 G10 G10 G10 G10 G10 G10 PIECE 3")]
        [InlineData(26, "15 57 79 80 81 81=4", "PIECE 1 G10 G10 G10 G10 PIECE 2 G0 G10 G10 G10 G10 PIECE 3")]
        [InlineData(32, "15 56 58 60 92 57", "PIECE 1 G10 G10 G10 G10 PIECE 2 G0 G10 G10 G10 G10 PIECE 3")]
        [InlineData(44, "15 56 90 59", "PIECE 1 G10 G10 PIECE 2 G0 G10 G10 PIECE 3")]
        public void Each_stage_takes_its_own_objects(int stage, string objects, string expected)
        {
            // Each token is an object code; "30=2" also sets attr1 and attr2 to the bits of 2f,
            // which is 1073741824.
            string json = "[" + string.Join(",", objects.Split(' ').Select(o => o.Split('=')).Select(o =>
                o.Length == 1 ? $"{{\"object\":{o[0]}}}"
                : $"{{\"object\":{o[0]},\"attr1\":{Bits(o[1])},\"attr2\":{Bits(o[1])}}}")) + "]";
            // A static local function may be declared after the lambda that calls it.
            static int Bits(string k) => BitConverter.SingleToInt32Bits(float.Parse(k));
            string dir = Folder(("hints.csv", Hints), ($"set00{stage:D2}_u.json", json));
            Run(dir, $"setfile\nset00{stage:D2}\nhints\nout\n-1\nn\n");
            Assert.Equal(expected, Names(dir, "out.csv"));
        }

        [Theory]
        [InlineData("set0016", "PIECE 1 G1 G3 G10 PIECE 2 G0 G2 G5 G10 PIECE 3 G4 G7 G8")]
        [InlineData("set0016_2p", "PIECE 1 G1 G3 G10 PIECE 2 G0 G2 G5 G10 PIECE 3 G4 G6 G7")]
        public void Setfile_groups_by_high_byte(string name, string expected)
        {
            // For example, g 3 gives x 768, the ID 0x0300 with high byte 3; that is G3, which
            // lands under piece 1.
            string json = "[" + string.Join(",", Enumerable.Range(0, 11).Select(g => $"{{\"object\":15,\"rotation\":{{\"x\":{g * 256}}}}}")) + "]";
            // The _2p name changes only piece 3: G6 joins it and G8 is dropped.
            string dir = Folder(("hints.csv", Hints), (name + "_s.json", json));
            Run(dir, $"setfile\n{name}\nhints\nout\n-1\nn\n");
            Assert.Equal(expected, Names(dir, "out.csv"));
        }

        [Theory]
        [InlineData("txt\n", "Invalid type.")]
        [InlineData("csv\npieces\n", "Error reading file.")]
        [InlineData("setfile\nset0016\nhints\n", "Error reading file.", "set0016_s.json")]
        [InlineData("setfile\nset0016\n", "No valid files. Aborting.")]
        [InlineData("setfile\nset0017\n", "Error! File is not a hunting stage.", "set0017_u.json")]
        public void Errors_stop_with_a_message_and_no_output(string answers, string message, params string[] files)
        {
            // Every listed file holds an empty JSON array; rows without files pass an empty params
            // array and leave the folder empty.
            string dir = Folder(files.Select(f => (f, "[]")).ToArray());
            Assert.Equal(message, Run(dir, answers));
            // An unchanged file count shows that nothing was written before the program stopped.
            Assert.Equal(files.Length, Directory.GetFiles(dir).Length);
        }
    }
}
