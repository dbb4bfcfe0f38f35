using System;
using System.Linq;
using System.IO;

namespace Combo_Calculator
{
    /// <summary>
    /// Console entry point that asks in turn for input type, files, output name, mode and the ID
    /// option.
    /// </summary>
    class Program
    {
        public static String input;
        private static Boolean? csv = null;
        private static Parser parser;

        static void Main(string[] args)
        {
            // Indicate the program type the user wants to use.
            Console.WriteLine("Read from setfile or custom CSV?");
            input = Console.ReadLine();
            // Anything other than "csv" or "setfile", in any case, ends the program.
            if (input.ToLower().Equals("csv"))
                csv = true;
            if (input.ToLower().Equals("setfile"))
                csv = false;
            if(csv == null)
            {
                Console.WriteLine("Invalid type.");
                return;
            }

            // Choose a parser reader based on user input.
            if ((bool)csv)
                parser = new CSVParser();
            else
                parser = new SetFileParser();

            // Let the user enter the needed input based on their parser reader choice.
            // If the read is not valid, stop trying.
            if (!parser.UserInput())
                return;

            // Let the user decide the output file.
            Console.WriteLine("Enter the name of the output file, or hit enter to use the same file name.");
            input = Console.ReadLine();
            if (input.Equals(""))
                parser.writer = new StreamWriter(parser.path + ".csv");
            else
                parser.writer = new StreamWriter(input + ".csv");

            // Allow the user to choose the Combo Mode.
            Console.WriteLine("Enter the mode, or hit enter for Mode 0.");
            input = Console.ReadLine();

            // A non-number gives mode 0; any number is accepted even if no mode uses it.
            if (!Int32.TryParse(input, out parser.mode))
                parser.mode = 0;

            // Should we use IDs or not?
            Console.WriteLine("Include IDs in the output names? Y for yes");
            input = Console.ReadLine();
            // Only an upper-case "Y" turns IDs on.
            parser.ids = input.Equals("Y");

            parser.GenerateCombos();
        }
    }
}
