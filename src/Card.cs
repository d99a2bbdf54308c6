/*
 * Represents one card of a 36-card deck as a single number from 0 to 35, computed as rank index
 * plus nine times suit index. It converts between that number, the rank and suit indexes, and a
 * two-letter text made of a rank letter followed by a suit letter. Whichever form a constructor
 * gets, it fills in the other through CalculateValue or CalculateXAndYValue.
 */
using System;
using System.Text.RegularExpressions;

namespace PMCalculator
{
    class Card
    {
        public static readonly int TraditionalLength = 36;
        public static readonly int TraditionalCountOfSuits = 4;
        public static readonly int TraditionalCountOfRanks = 9;

        /// <summary>
        /// ValueY indexes this string and ValueX indexes Ranks, so the order of the letters fixes
        /// each card's number.
        /// </summary>
        public static readonly string Suits = "чбкп";
        public static readonly string Ranks = "6789ХВДКТ";

        public static readonly string Suits2 = "ABCD";

        /// <summary>
        /// Lists all 16 ordered pairs of the letters in Suits2, separated by spaces.
        /// </summary>
        public static readonly string SuitsCombination = "AA AB AC AD BA BB BC BD CA CB CC CD DA DB DC DD";

        int _value;
        int _valueX;
        int _valueY;

        public int Value { get { return _value; } }
        public int ValueX { get { return _valueX; } }
        public int ValueY { get { return _valueY; } }
        public string ValueString { get { return String.Format("{0}{1}", Ranks[_valueX], Suits[_valueY]); } }

        public Card(string value)
        {
            if (ChekInputData(ref value))
            {
                _valueX = Ranks.IndexOf(value[0]);
                _valueY = Suits.IndexOf(value[1]);
                CalculateValue();
            }
            else throw new Exception("ERORR.");
        }

        public Card(Card value)
        {
            _value = value.Value;
            CalculateXAndYValue();
        }

        public Card(int value)
        {
            _value = value;
            CalculateXAndYValue();
        }

        public Card(int valueX, int valueY)
        {
            _valueX = valueX;
            _valueY = valueY;
            CalculateValue();
        }

        bool ChekInputData(ref string value)
        {
            if (value.Length != 2) return false;
            // A Latin X is changed to the Cyrillic Х rank letter, and the changed text is handed
            // back so the constructor looks up the rank of the text that was accepted.
            Regex r = new Regex("X");
            value = r.Replace(value, "Х");
            r = new Regex(@"([6789ХВДКТ\?][чбкп\?])", RegexOptions.Compiled);
            if (!r.IsMatch(value)) return false;
            return true;
        }

        bool ChekInputData(int value)
        {
            // Accepts only 0 to 35, the numbers a 36-card deck uses.
            if (value < 0 || value > 35) return false;
            return true;
        }

        bool ChekInputData(int valueX, int valueY)
        {
            // A rank index must be 0 to 8 and a suit index 0 to 3.
            if (valueX < 0 || valueX > 8 || valueY < 0 || valueY > 3) return false;
            return true;
        }

        void CalculateValue()
        {
            // Example: rank index 4 and suit index 2 give 4 + 2 * 9 = 22.
            _value = _valueX + _valueY * Card.TraditionalCountOfRanks;
        }

        void CalculateXAndYValue()
        {
            // This reverses CalculateValue: 22 gives rank 22 % 9 = 4 and suit (22 - 4) / 9 = 2.
            _valueX = _value % TraditionalCountOfRanks;
            _valueY = (_value - _value % TraditionalCountOfRanks) / TraditionalCountOfRanks;
        }

        public static bool IsSuitOrRankSame(Card c1, Card c2)
        {
            // True when the cards share a rank or a suit, so any card matches itself.
            return c1.ValueX == c2.ValueX || c1.ValueY == c2.ValueY;
        }

        public static bool IsSuitOrRankSame(ref int c1, ref int c2)
        {
            // Applies the same test to raw numbers, where x % 9 is the rank and (x - x % 9) / 9
            // the suit; 3 and 12 both have rank 3, so they match. The ref parameters are only
            // read.
            return c1 % Card.TraditionalCountOfRanks == c2 % Card.TraditionalCountOfRanks ||
                   (c1 - c1 % Card.TraditionalCountOfRanks) / Card.TraditionalCountOfRanks ==
                   (c2 - c2 % Card.TraditionalCountOfRanks) / Card.TraditionalCountOfRanks;
        }
    }
}
