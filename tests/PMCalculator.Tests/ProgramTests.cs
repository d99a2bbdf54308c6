/*
 * Runs `Program.Main` in-process with the console redirected and checks exit codes, error text and
 * the exact readings printed for show, generate and hexgenerate. `Run` captures both streams and
 * restores them afterwards, while `Layouts` and `Cards` turn the captured text into a fold flag
 * and card tokens for each layout. GeneratorTests reuses `Cards` and the hexgenerate constants.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace PMCalculator.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Each of the 35 bracketed cards in this layout is a card that the check left unfolded, so
        /// the layout does not fold.
        /// </summary>
        public const string Ordered = "6ч 7б 8к 9п Хч Вб Дк Кп Тч 6б 7к 8п 9ч Хб Вк Дп Кч Тб 6к 7п 8ч 9б Хк Вп Дч Кб Тк 6п 7ч 8б 9к Хп Вч Дб Кк Тп";
        // A layout that hexgenerate returned for the default layout's bits, and those bits.
        public const string HexLayout = "8ч Дб 6ч Вп 6б Дп Тб Кк Тп Хп 7б Кп Хб 9п 9к Тк 9б 8к 6п 8б 7к 8п Тч 7п Дк 7ч Хк 6к Хч Вк Дч 9ч Вч Кб Кч Вб";
        /// <summary>
        /// This string has 36 digits, one per card of `HexLayout`.
        /// </summary>
        public const string HexBits = "220020022222022220022002222002002220";

        static (int code, string output, string error) Run(params string[] args)
        {
            TextWriter output = Console.Out, error = Console.Error;
            StringWriter newOutput = new StringWriter(), newError = new StringWriter();
            Console.SetOut(newOutput);
            Console.SetError(newError);
            try
            {
                // Tuple elements are evaluated left to right, so both writers are read only after
                // `Main` has returned and all output is in them.
                return (Program.Main(args), newOutput.ToString(), newError.ToString());
            }
            finally
            {
                // Restoring in `finally` keeps later tests writing to the real console even if
                // `Main` throws.
                Console.SetOut(output);
                Console.SetError(error);
            }
        }

        /// <summary>
        /// The cards of each "ChainOfEvents:" line, with whether the layout folds.
        /// </summary>
        public static (bool folds, string[] cards)[] Layouts(string output)
        {
            // Splitting on '\n' leaves a '\r' on Windows lines, but `Cards` ignores it because it
            // matches only card tokens.
            return output.Split('\n').Where(l => l.StartsWith("ChainOfEvents: "))
                .Select(l => (l.StartsWith("ChainOfEvents: True"), Cards(l))).ToArray();
        }

        public static string[] Cards(string chain)
        {
            // Brackets, angle marks and any other text are skipped; only a rank followed by a suit
            // is taken, so "<[6ч] 7б>" gives {"6ч", "7б"}.
            return Regex.Matches(chain, "[6789ХВДКТ][чбкп]").Select(m => m.Value).ToArray();
        }

        [Fact]
        public void Show_DefaultLayout_PrintsEveryReading()
        {
            var (code, output, _) = Run("show");

            Assert.Equal(0, code);
            // The final empty element comes from the newline after the last reading.
            Assert.Equal(new[] {
                "ChainOfEvents: True  <[Вч] 6б [6ч]> <9ч 7ч> <[8ч]> <6п Хч> <[Дч] 6к Тч> <Вк> <[9п] Кч [Тп]> <[8п] Дк [8б]> <Вб [Тб]> <[Хп] Кп Хб> <Вп> <[9к] [8к] [7п] 7б 7к> <9б> <Кк> <Кб> <[Хк]> <Дп Тк> <Дб>",
                "Formula: Ф(18)=3:2:1:2:3:1:3:3:2:3:1:5:1:1:1:1:2:1",
                "Power: М(18)=1.1.1.3.3.1.2.1.1.6.1.4.2.1.1.1.2.2",
                "Levels: У(18)=-7;-4;-2;-4;2;1;6;-2;5;3;1;-12;-1;3;3;0;6;2",
                "Hexagrams: H1:h(ч)=110010011(37); h(б)=111011110(43); h(к)=011001111(6); h(п)=001001110(47); ",
                "ChainOfChanges: 4AB 0BA 3AA -2AA 1AA -2AD 4DA 2AA 3AC -1CA -3AC -2CD 4DA 1AD 3DD 4DC -4CB 3BB 3BB -4BD 3DD -3DB 1BD -2DC -1CC -1CD 0DB 0BC 2CB 4BC 0CB -3BC 2CD 2DC -2CB ",
                "" }, output.Split(Environment.NewLine));
        }

        [Fact]
        public void Show_LayoutThatDoesNotFold_PrintsOnlyTheSelectedReadings()
        {
            // A layout that does not fold gives empty counts, Ф(0) and М(0); replacing the newline
            // keeps the comparison platform-independent.
            Assert.Equal("Formula: Ф(0)\nPower: М(0)\n", Run("show", Ordered, "Formula", "Power").output.Replace(Environment.NewLine, "\n"));

            string chain = Run("show", Ordered, "ChainOfEvents").output;
            Assert.StartsWith("ChainOfEvents: False  <[6ч] [7б] [8к]", chain);
            Assert.EndsWith("[Дб] [Кк] Тп>" + Environment.NewLine, chain);
            // Thirty-five brackets mean every card but the last, Тп, stays bracketed.
            Assert.Equal(35, chain.Count(c => c == '['));
        }

        [Fact]
        public void Show_CardThatCardRejects_PrintsTheMessageAndExitsWith1()
        {
            // The rejected card throws before any reading is printed, so standard output stays
            // empty.
            var (code, output, error) = Run("show", Ordered.Replace("Хч", "Zч"));

            Assert.Equal(1, code);
            Assert.Equal("", output);
            Assert.Equal("ERORR." + Environment.NewLine, error);
        }

        [Fact]
        public void Generate_Random_KeepsPinnedCardsAndMeetsRequests()
        {
            // The template has eight tokens with three after "*", so "*" covers slots 4 to 32 (29
            // slots), and "?б", "В?" and "Тп" land in slots 33 to 35.
            var (code, output, _) = Run("generate", "Random", "36", "3", "Вч ?? ?? Кп * ?б В? Тп", "ChainOfEvents");

            Assert.Equal(0, code);
            var layouts = Layouts(output);
            Assert.Equal(3, layouts.Length);
            foreach (var (folds, cards) in layouts)
            {
                Assert.True(folds);
                Assert.Equal(36, cards.Distinct().Count());
                Assert.Equal("Вч", cards[0]);
                Assert.Equal("Кп", cards[3]);
                Assert.Equal('б', cards[33][1]);
                Assert.Equal('В', cards[34][0]);
                Assert.Equal("Тп", cards[35]);
            }
        }

        [Fact]
        public void Generate_Special_KeepsPinnedCardsAndMeetsRequests()
        {
            // Four tokens follow "*" here, so it covers slots 4 to 31 and the four requests land
            // in slots 32 to 35.
            var (code, output, _) = Run("generate", "Special", "36", "3", "Вч ?? ?? Кп * 7? ?б В? ?ч", "ChainOfEvents");

            Assert.Equal(0, code);
            var layouts = Layouts(output);
            // Three distinct layouts show that Special does not return the same layout on each
            // call.
            Assert.Equal(3, layouts.Select(l => string.Join(" ", l.cards)).Distinct().Count());
            foreach (var (folds, cards) in layouts)
            {
                Assert.True(folds);
                Assert.Equal(36, cards.Distinct().Count());
                Assert.Equal("Вч", cards[0]);
                Assert.Equal("Кп", cards[3]);
                Assert.Equal("7бВч", cards[32][0] + "" + cards[33][1] + cards[34][0] + cards[35][1]);
            }
        }

        [Fact(Timeout = 60000)]
        public async Task Hexgenerate_PinnedLayoutWithItsOwnBits_IsAcceptedAtOnce()
        {
            // The run happens on a worker task so the test's timeout can stop a search that never
            // ends.
            var (code, output, _) = await Task.Run(() => Run("hexgenerate", "Random", HexBits, "1", HexLayout, "ChainOfEvents", "Hexagrams"));

            Assert.Equal(0, code);
            // With every slot pinned and the layout's own bits, exactly one layout is printed,
            // unchanged.
            Assert.Equal(HexLayout, string.Join(" ", Layouts(output).Single().cards));
            Assert.Contains("Hexagrams: H1:h(ч)=110010011(37); h(б)=111011110(43); h(к)=011001111(6); h(п)=001001110(47); ", output);
        }
    }
}
