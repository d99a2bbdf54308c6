/*
 * Reads a command and its reading options from the arguments, then either prints one layout given
 * on the command line (or the default one) or prints `count` layouts made by a `Generator` from a
 * template. Recognized option names may appear anywhere among the arguments; they choose which
 * readings `Print` shows and in what order. Every failure, from a missing argument to a rejected
 * card, becomes an error-stream message and exit code 1, as does an unknown command; success
 * returns 0.
 */
using System;
using System.Collections.Generic;

namespace PMCalculator
{
    class Program
    {
        #region Main
        /// <summary>
        /// show ["layout"] [Option ...]
        /// generate Random|Special length count "template" [Option ...]
        /// hexgenerate Random|Special "hex template" count "template" [Option ...]
        /// Every argument that names an Option selects that reading; with none, all are printed.
        /// </summary>
        public static int Main(string[] args)
        {
            // With no arguments the command is empty, so it reaches the usage message and returns
            // 1.
            string command = args.Length > 0 ? args[0] : "";
            try
            {
                List<ChainOfEvents.Option> options = new List<ChainOfEvents.Option>();
                // Every argument is scanned, the command and layout included, so a token equal to
                // an option name counts as an option, and an option given twice is printed twice.
                foreach (string arg in args)
                    if (Enum.IsDefined(typeof(ChainOfEvents.Option), arg))
                        options.Add((ChainOfEvents.Option)Enum.Parse(typeof(ChainOfEvents.Option), arg));
                if (options.Count == 0)
                    options.AddRange((ChainOfEvents.Option[])Enum.GetValues(typeof(ChainOfEvents.Option)));
                if (command == "show")
                {
                    // A second argument that is an option name is not taken as a layout, so "show
                    // Formula" prints the default layout's formula.
                    if (args.Length > 1 && !Enum.IsDefined(typeof(ChainOfEvents.Option), args[1]))
                        Print(new ChainOfEvents(Array.ConvertAll(args[1].Split(' ', StringSplitOptions.RemoveEmptyEntries), c => new Card(c).Value)), options);
                    else
                        Print(new ChainOfEvents(), options);
                }
                else if (command == "generate" || command == "hexgenerate")
                {
                    // An unknown generator type or a missing argument throws here and is reported
                    // by the catch below.
                    Generator.TypeOfGenerator type = (Generator.TypeOfGenerator)Enum.Parse(typeof(Generator.TypeOfGenerator), args[1]);
                    int[] template = Array.ConvertAll(args[4].Split(' ', StringSplitOptions.RemoveEmptyEntries), ReadTemplate);
                    Generator generator;
                    if (command == "generate")
                        generator = new Generator(template, int.Parse(args[2]), type);
                    else
                        generator = new Generator(template, Array.ConvertAll(args[2].ToCharArray(), c => c - '0'), type);
                    // A count of zero or less prints nothing and still returns 0.
                    int count = int.Parse(args[3]);
                    for (int i = 0; i < count; i++)
                    {
                        // The blank line separates layouts, so none follows the last one.
                        if (i > 0)
                            Console.WriteLine();
                        // The generator reuses its layout array, so each layout is printed before
                        // the next one is made.
                        Print(generator.NextCollapseCS(), options);
                    }
                }
                else
                {
                    Console.Error.WriteLine("Commands: show, generate, hexgenerate (see README.md).");
                    return 1;
                }
            }
            catch (Exception e)
            {
                // Only the message is written, so a card `Card` rejects prints just its own text,
                // as ProgramTests expects.
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            return 0;
        }
        #endregion

        #region ReadTemplate
        /// <summary>
        /// Template code of one token: a card pins itself (0-35), ?ч asks for a suit (36-39), В?
        /// for a rank (40-48), ?? is a free slot (49) and * a random run of free slots (50).
        /// </summary>
        static int ReadTemplate(string token)
        {
            // Worked codes: "7?" gives 40 + 1 = 41 and "?б" gives 36 + 1 = 37.
            if (token == "*")
                return 50;
            Card card = new Card(token);
            // Both parts unknown must be tested first; otherwise "??" would fall into the suit
            // branch and give 36 - 1 = 35, a real card.
            if (card.ValueX == -1 && card.ValueY == -1)
                return 49;
            if (card.ValueX == -1)
                return 36 + card.ValueY;
            if (card.ValueY == -1)
                return 40 + card.ValueX;
            return card.Value;
        }
        #endregion

        #region Print
        static void Print(ChainOfEvents CS, List<ChainOfEvents.Option> options)
        {
            foreach (ChainOfEvents.Option option in options)
            {
                // An option the switch does not cover leaves this null, so its line ends after the
                // colon.
                string reading = null;
                switch (option)
                {
                    // The check's bool becomes "True" or "False" at the start of the line, which
                    // ProgramTests.Layouts reads as whether the layout folds.
                    case ChainOfEvents.Option.ChainOfEvents: reading = CS.ChekChainOfEvents() + CS.ChainOfEventsToString; break;
                    case ChainOfEvents.Option.Formula: reading = CS.Formula; break;
                    case ChainOfEvents.Option.Power: reading = CS.Power; break;
                    case ChainOfEvents.Option.Levels: reading = CS.Levels; break;
                    case ChainOfEvents.Option.Hexagrams: reading = CS.Hexagrams; break;
                    case ChainOfEvents.Option.ChainOfChanges: reading = CS.ChainOfChanges; break;
                }
                Console.WriteLine("{0}: {1}", option, reading);
            }
        }
        #endregion
    }
}
