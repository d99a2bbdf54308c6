using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

namespace PMCalculator.Tests
{
    public class GeneratorTests
    {
        [Fact]
        public void Random_RequestsAfterARunOfFreeSlotsAreMet()
        {
            // ?к * 7? ?б В? ?ч
            Generator generator = new Generator(new[] { 38, 50, 41, 37, 45, 36 }, 36, Generator.TypeOfGenerator.Random);
            for (int n = 0; n < 5; n++)
            {
                ChainOfEvents chain = generator.NextCollapseCS();
                string[] cards = ProgramTests.Cards(chain.ChainOfEventsToString);

                Assert.True(chain.ChekChainOfEvents());
                Assert.Equal('к', cards[0][1]);
                Assert.Equal("7бВч", cards[32][0] + "" + cards[33][1] + cards[34][0] + cards[35][1]);
            }
        }

        [Fact]
        public void Random_ShorterLength_FoldsItsCardsAndNeverMovesACardPinnedBeyondThem()
        {
            // 8п 7к ?? ?? ??, every other card pinned in slots 5-32, Тп, ?? and 7п, with five cards
            // to fold: the free cards Кп Тб 7ч Тк fold in slots 2-4 only in a few of their orders.
            int[] cards = Array.ConvertAll(new[] { "8п", "7к", "Тп", "7п", "Кп", "Тб", "7ч", "Тк" }, c => new Card(c).Value);
            List<int> template = new List<int> { cards[0], cards[1], 49, 49, 49 };
            template.AddRange(Enumerable.Range(0, 36).Except(cards));
            template.AddRange(new[] { cards[2], 49, cards[3] });
            Generator generator = new Generator(template.ToArray(), 5, Generator.TypeOfGenerator.Random);
            for (int n = 0; n < 5; n++)
            {
                ChainOfEvents chain = generator.NextCollapseCS();
                string[] shown = ProgramTests.Cards(chain.ChainOfEventsToString);

                Assert.True(chain.ChekChainOfEvents());
                Assert.Equal(new[] { "8п", "7к" }, shown.Take(2));
                Assert.Equal(5, shown.Length);
                Assert.DoesNotContain("Тп", shown);
            }
        }

        [Theory]
        [InlineData("6ч", 0, "7ч", 2, false)] // the card between must stay in brackets
        [InlineData("6ч", 1, "7б", 1, false)] // both are needed: the two must match
        [InlineData("6ч", 1, "7б", 0, true)]  // c1 stays in brackets: either way
        [InlineData("6ч", 2, "6б", 0, true)]  // the card between is needed: the two must match
        public void IsCorrect_FollowsTheStatusOfTheCardBetween(string c3, int dinc2, string c1, int dinc1, bool expected)
        {
            MethodInfo isCorrect = typeof(Generator).GetMethod("IsCorrect", BindingFlags.NonPublic | BindingFlags.Instance);
            Generator generator = new Generator(new[] { 50 }, 36, Generator.TypeOfGenerator.Random);

            Assert.Equal(expected, (bool)isCorrect.Invoke(generator, new object[] { new Card(c3).Value, dinc2, new Card(c1).Value, dinc1 }));
        }

        [Theory(Timeout = 60000)]
        [InlineData(1, 2)]          // the second slot moves on after a failed check
        [InlineData(0, 2, 4, 6, 8)] // backtracking steps over the pinned slots between free ones
        public async Task HexTemplate_SearchFindsThePinnedLayoutAgain(params int[] free)
        {
            // The layout of ProgramTests' hexgenerate test with the given slots free; the search
            // finds it again.
            string[] layout = ProgramTests.HexLayout.Split(' ');
            int[] template = Array.ConvertAll(layout, c => new Card(c).Value);
            foreach (int slot in free)
                template[slot] = 49;
            int[] hexTemplate = Array.ConvertAll(ProgramTests.HexBits.ToCharArray(), c => c - '0');
            Generator generator = new Generator(template, hexTemplate, Generator.TypeOfGenerator.Random);
            for (int n = 0; n < 20; n++)
            {
                ChainOfEvents chain = await Task.Run(() => generator.NextCollapseCS());

                Assert.Equal(layout, ProgramTests.Cards(chain.ChainOfEventsToString));
            }
        }
    }
}
