using Xunit;

namespace PMCalculator.Tests
{
    public class ChainOfEventsTests
    {
        [Fact]
        public void Card_LatinXIsReadAsTheRankХ()
        {
            Assert.Equal(new Card("Хч").Value, new Card("Xч").Value);
            Assert.Equal(4, new Card("X?").ValueX);
        }

        [Fact]
        public void Fold_BacksUpSoAnEarlierCardMeetsItsNewPartner()
        {
            // 6ч 7б 8к 6б: 6ч does not match 8к, 7б folds onto 6б, then 6ч folds onto 6б.
            ChainOfEvents chain = new ChainOfEvents(new[] { 0, 10, 20, 9 });

            Assert.True(chain.ChekChainOfEvents());
            Assert.Equal("  <[6ч] [7б] 8к 6б>", chain.ChainOfEventsToString);
        }

        [Fact]
        public void ChainOfEventsToString_OfAShorterLength_EndsWithNoSpace()
        {
            // Only the first four cards are read; the fourth, 9п, matches neither card before it.
            ChainOfEvents chain = new ChainOfEvents(4, new[] { 0, 10, 20, 30, 1, 2 });

            Assert.Equal("  <[6ч] [7б] [8к] 9п>", chain.ChainOfEventsToString);
        }
    }
}
