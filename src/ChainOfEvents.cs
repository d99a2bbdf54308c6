/*
 * Takes an ordered deck of integer card codes, where a code's rank is the code modulo
 * Card.TraditionalCountOfRanks and its suit is the quotient, and derives several text readouts
 * from it. ChekChainOfEvents, ChainOfEventsToString, CountPower and CountHexagrams share one
 * collapse scan. That scan compares each live card with the live card two places later and, on a
 * match, drops the earlier card and steps back to recheck. Formula, Levels and the group
 * separators of ChainOfEventsToString instead test each card against the one two positions back in
 * the original order. Each string property redoes its computation on every read.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PMCalculator
{
    /// <summary>
    /// Holds one deck and rebuilds each output from it on demand, overwriting the result fields, so
    /// a result held in a field lasts only until that output is read again.
    /// </summary>
    class ChainOfEvents
    {
        #region options
        /// <summary>
        /// Lists six output kinds; five share their names with the Formula, Power, Levels,
        /// Hexagrams and ChainOfChanges properties.
        /// </summary>
        public enum Option
        {
            ChainOfEvents,
            Formula,
            Power,
            Levels,
            Hexagrams,
            ChainOfChanges
        }
        #endregion

        #region parametrs
        /// <summary>
        /// Number of leading codes that the scans and outputs use, except CountHexagrams, which
        /// walks Card.TraditionalLength positions instead.
        /// </summary>
        int _length;
        /// <summary>
        /// The deck; a code's rank is code % Card.TraditionalCountOfRanks and its suit is code /
        /// Card.TraditionalCountOfRanks.
        /// </summary>
        int[] _IntPermutation;
        /// <summary>
        /// Distances between group ends, rebuilt by CountBeats on each Formula read.
        /// </summary>
        int[] _formula;
        /// <summary>
        /// Match counts per run of the collapse scan, rebuilt by CountPower on each Power read.
        /// </summary>
        int[] _powers;
        /// <summary>
        /// Rank sums per group, rebuilt by CountLevels on each Levels read.
        /// </summary>
        int[] _levels;
        /// <summary>
        /// Row 0 holds rank steps and row 1 holds suit-pair codes of neighbouring cards, one column
        /// per pair.
        /// </summary>
        int[,] _chainofchanges;
        /// <summary>
        /// Set to 0 or 1 by the last pair checked in CountHexagrams; Hexagrams prints the H2 line
        /// only when it is 1.
        /// </summary>
        int NeedBalanceAndCanBalance;
        /// <summary>
        /// Indexed [layer, rank, suit]: layer 0 holds the bits as marked, and layer 1 holds them
        /// after the pair adjustments in CountHexagrams.
        /// </summary>
        int[,,] _hexes = new int[2, Card.TraditionalCountOfRanks, Card.TraditionalCountOfSuits];
        /// <summary>
        /// One bit per DefPermHex slot, set for each card that CountHexagrams marks.
        /// </summary>
        int[] h36 = new int[Card.TraditionalLength];
        /// <summary>
        /// Deck used by the parameterless constructor; its 36 entries set _length.
        /// </summary>
        readonly int[] DefoultPermutation = new int[] {
                            05, 09, 00, 03, 01, 02, 27, 04, 06,
                            18, 08, 23, 30, 07, 35, 29, 24, 11,
                            14, 17, 31, 34, 13, 32, 21, 20, 28,
                            10, 19, 12, 25, 16, 22, 33, 26, 15
                        };
        #endregion

        #region ctor
        /// <summary>
        /// Shares the built-in array rather than copying it, and takes _length from its 36 entries.
        /// </summary>
        public ChainOfEvents()
        {
            _IntPermutation = DefoultPermutation;
            _length = _IntPermutation.Length;
        }
        /// <summary>
        /// Keeps a reference to the caller's array, so later changes to that array show up in every
        /// result; _length follows its length.
        /// </summary>
        public ChainOfEvents(int[] permutation)
        {
            _IntPermutation = permutation;
            _length = _IntPermutation.Length;
        }
        /// <summary>
        /// Lets _length differ from the array length; every scan indexes up to _length - 1, so it
        /// must not exceed permutation.Length.
        /// </summary>
        public ChainOfEvents(int length, int[] permutation)
        {
            _length = length;
            _IntPermutation = permutation;
        }
        #endregion

        #region ChekChainOfEvents
        /// <summary>
        /// Runs the collapse scan over the first _length codes and returns true only when every
        /// position before the last two has been dropped. hand[i] marks a dropped card, and only
        /// positions below _length - 2 are ever marked. The last two cards therefore always stay
        /// live, and the unbounded forward scans over hand stop at them. With _length 2 the loop
        /// never runs and -1 equals _length - 3, so the result is true; with fewer cards it is
        /// false.
        /// </summary>
        public bool ChekChainOfEvents()
        {
            int maxHand = -1;
            bool[] hand = new bool[_length];
            // indexOfCard is the earlier card of the current comparison and startIndexOfNextCard
            // is the live card two places after it. startIndexOfSameCard is the last index of the
            // unbroken run of dropped cards starting at position 0, and stays -1 while position 0
            // is live.
            int startIndexOfNextCard = 2;
            int indexOfCard = 0;
            int startIndexOfSameCard = -1;
            while (indexOfCard < _length - 2)
            {
                // Example: with nothing dropped, a match between positions 0 and 2 drops position
                // 0 and the run index becomes 0. The next comparison is then position 1 against
                // position 3.
                if (Card.IsSuitOrRankSame(ref _IntPermutation[indexOfCard], ref _IntPermutation[startIndexOfNextCard]))
                {
                    if (maxHand < startIndexOfNextCard)
                        maxHand = startIndexOfNextCard;
                    // Only the earlier card of the matching pair is dropped; the card between them
                    // and the later card stay live.
                    hand[indexOfCard] = true;
                    // Extends the dropped prefix; the loop needs no bound because position _length
                    // - 2 is never marked.
                    while (hand[startIndexOfSameCard + 1])
                        startIndexOfSameCard++;
                    // Steps back two live cards, never past the dropped prefix, because dropping a
                    // card puts an earlier card two live places before a new partner. Example:
                    // dropping position 5 while 3 and 4 are live moves indexOfCard to 3, which is
                    // then compared with 6.
                    while (indexOfCard > 0 && indexOfCard > startIndexOfSameCard && hand[indexOfCard])
                        indexOfCard--;
                    if (indexOfCard != 0 && indexOfCard > startIndexOfSameCard)
                        indexOfCard--;
                    while (indexOfCard > 0 && indexOfCard > startIndexOfSameCard && hand[indexOfCard])
                        indexOfCard--;
                    // If the step back went below the prefix, the scan restarts at the prefix's
                    // last dropped position, and the forward skip below moves it to the first live
                    // card after that.
                    if (indexOfCard < startIndexOfSameCard)
                        indexOfCard = startIndexOfSameCard;
                    while (hand[indexOfCard])
                        indexOfCard++;
                    // Recomputes the later card as the second live position after indexOfCard.
                    // These skips are bounded by _length because indexOfCard can land on _length -
                    // 2, which pushes the target past the end and ends the outer loop.
                    startIndexOfNextCard = indexOfCard + 1;
                    while (startIndexOfNextCard < _length && hand[startIndexOfNextCard])
                        startIndexOfNextCard++;
                    startIndexOfNextCard++;
                    while (startIndexOfNextCard < _length && hand[startIndexOfNextCard])
                        startIndexOfNextCard++;
                }
                else
                {
                    // No match: moves to the next live earlier card; once that reaches _length - 2
                    // there is no card two places ahead and the loop ends.
                    indexOfCard++;
                    while (indexOfCard < _length - 2 && hand[indexOfCard])
                        indexOfCard++;
                    if (indexOfCard < _length - 2)
                    {
                        // Same second-live-position search as in the match branch; indexOfCard is
                        // below _length - 2 here, so the unbounded skips stop at the always-live
                        // last two positions.
                        startIndexOfNextCard = indexOfCard + 1;
                        while (hand[startIndexOfNextCard])
                            startIndexOfNextCard++;
                        startIndexOfNextCard++;
                        while (hand[startIndexOfNextCard])
                            startIndexOfNextCard++;
                    }
                }
            }
            // A prefix reaching _length - 3 means positions 0 to _length - 3 are all dropped,
            // which leaves exactly the last two cards.
            if (startIndexOfSameCard == _length - 3)
                return true;
            return false;
        }
        #endregion

        #region ChainOfEventsToString
        /// <summary>
        /// Builds the deck as text by rerunning the collapse scan from ChekChainOfEvents to find
        /// the cards that sat between a matching pair. Every card prints as its rank symbol
        /// followed by its suit symbol, and cards never found in that middle place are wrapped in
        /// square brackets. Angle brackets split the deck into groups, closing a group after each
        /// non-final card that matches the card two positions before it in the original order.
        /// </summary>
        public string ChainOfEventsToString
        {
            get
            {
                bool[] hand = new bool[_length];
                int startIndexOfNextCard = 2;
                int indexOfCard = 0;
                int startIndexOfSameCard = -1;
                // 110 is only the starting capacity; the builder grows as needed.
                StringBuilder ChainOfEvents = new StringBuilder(110);
                // An entry becomes 1 for each card found between a matching pair at some step of
                // the scan.
                int[] nessesaryLine = new int[_length];
                Array.Clear(nessesaryLine, 0, nessesaryLine.Length);
                while (indexOfCard < _length - 2)
                {
                    if (Card.IsSuitOrRankSame(ref _IntPermutation[indexOfCard], ref _IntPermutation[startIndexOfNextCard]))
                    {
                        // The middle card of the matched pair is the nearest live position below
                        // the later card, and it is recorded before the earlier card is dropped.
                        // Example: comparing 3 with 6 while 5 is dropped steps sum from 5 down to
                        // 4.
                        int sum = startIndexOfNextCard - 1;
                        while (hand[sum])
                            sum--;
                        nessesaryLine[sum] = 1;
                        // From here the moves are the same as in ChekChainOfEvents, so the
                        // recorded middles follow the same sequence of matches.
                        hand[indexOfCard] = true;
                        while (hand[startIndexOfSameCard + 1])
                            startIndexOfSameCard++;
                        while (indexOfCard > 0 && indexOfCard > startIndexOfSameCard && hand[indexOfCard])
                            indexOfCard--;
                        if (indexOfCard != 0 && indexOfCard > startIndexOfSameCard)
                            indexOfCard--;
                        while (indexOfCard > 0 && indexOfCard > startIndexOfSameCard && hand[indexOfCard])
                            indexOfCard--;
                        if (indexOfCard < startIndexOfSameCard)
                            indexOfCard = startIndexOfSameCard;
                        while (hand[indexOfCard])
                            indexOfCard++;
                        startIndexOfNextCard = indexOfCard + 1;
                        while (startIndexOfNextCard < _length && hand[startIndexOfNextCard])
                            startIndexOfNextCard++;
                        startIndexOfNextCard++;
                        while (startIndexOfNextCard < _length && hand[startIndexOfNextCard])
                            startIndexOfNextCard++;
                    }
                    else
                    {
                        indexOfCard++;
                        while (indexOfCard < _length - 2 && hand[indexOfCard])
                            indexOfCard++;
                        if (indexOfCard < _length - 2)
                        {
                            startIndexOfNextCard = indexOfCard + 1;
                            while (hand[startIndexOfNextCard])
                                startIndexOfNextCard++;
                            startIndexOfNextCard++;
                            while (hand[startIndexOfNextCard])
                                startIndexOfNextCard++;
                        }
                    }
                }
                // The last card is always shown without brackets.
                nessesaryLine[_length - 1] = 1;
                indexOfCard = 0;
                // Two leading spaces, then the first group opens.
                ChainOfEvents.Append("  <");
                while (indexOfCard < _length)
                {
                    // Bracketed cards are the ones the scan never found between a matching pair.
                    if (nessesaryLine[indexOfCard] == 0)
                        ChainOfEvents.Append('[');
                    // The rank symbol is indexed by the code modulo Card.TraditionalCountOfRanks.
                    // The suit symbol is indexed by the code with that remainder removed, divided
                    // by the same count, which for non-negative codes equals plain integer
                    // division.
                    ChainOfEvents.Append(Card.Ranks[_IntPermutation[indexOfCard] % Card.TraditionalCountOfRanks]);
                    ChainOfEvents.Append(Card.Suits[(_IntPermutation[indexOfCard] - _IntPermutation[indexOfCard] % Card.TraditionalCountOfRanks) / Card.TraditionalCountOfRanks]);
                    if (nessesaryLine[indexOfCard] == 0)
                        ChainOfEvents.Append(']');
                    // The last card gets no trailing space.
                    if (indexOfCard != _length - 1 && indexOfCard >= 2 && !Card.IsSuitOrRankSame(ref _IntPermutation[indexOfCard], ref _IntPermutation[indexOfCard - 2]))
                        ChainOfEvents.Append(' ');
                    else
                        if (indexOfCard == 0 || indexOfCard == 1)
                        ChainOfEvents.Append(' ');
                    // A match with the card two positions back in the original order, not the live
                    // order used by the scan, ends the current group with "> <" in place of a
                    // space. Example: if the codes at positions 4 and 6 match, the text reads
                    // "...c6> <c7...".
                    if (indexOfCard >= 2 && Card.IsSuitOrRankSame(ref _IntPermutation[indexOfCard], ref _IntPermutation[indexOfCard - 2]) && indexOfCard != _length - 1)
                        ChainOfEvents.Append("> <");
                    else
                        if (indexOfCard >= 2 && Card.IsSuitOrRankSame(ref _IntPermutation[indexOfCard], ref _IntPermutation[indexOfCard - 2]) && indexOfCard != _length - 1)
                        ChainOfEvents.Append(' ');
                    indexOfCard++;
                }
                // Closes the final group, which the last card never splits.
                ChainOfEvents.Append('>');
                return ChainOfEvents.ToString();
            }
        }
        #endregion

        #region Formula
        /// <summary>
        /// Measures the distance between successive group ends by scanning original positions from
        /// 2. Each card that matches the card two places before it adds its one-based position
        /// minus the total already recorded. Example: matches at positions 2 and 6 give 3, then 7 -
        /// 3 = 4, so the entries always sum to the one-based position of the last match. Cards
        /// after the last match add nothing.
        /// </summary>
        void CountBeats()
        {
            List<int> formula = new List<int>();
            int indexOfCard;
            int count = 0;
            // Running total of the entries so far, equal to the one-based position of the previous
            // match, or 0 before the first.
            int lastIndexOfSameCardWhenSequenceIsntProgressing = 0;
            indexOfCard = 2;
            while (indexOfCard < _length)
            {
                if (Card.IsSuitOrRankSame(ref _IntPermutation[indexOfCard], ref _IntPermutation[indexOfCard - 2]))
                {
                    formula.Add(indexOfCard + 1 - lastIndexOfSameCardWhenSequenceIsntProgressing);
                    // count always equals the index of the entry just added, so this adds the new
                    // entry to the running total.
                    lastIndexOfSameCardWhenSequenceIsntProgressing += formula[count];
                    count++;
                }
                indexOfCard++;
            }
            _formula = formula.ToArray();
        }
        /// <summary>
        /// Reads as "Ф(n)=" followed by the n entries, each followed by a colon. The final Remove
        /// drops the trailing colon, or drops the '=' itself when there are no entries.
        /// </summary>
        public string Formula
        {
            get
            {
                CountBeats();
                StringBuilder Formula = new StringBuilder();
                Formula.Append(String.Format("Ф({0})=", _formula.Length));
                for (int indexOfCard = 0; indexOfCard < _formula.Length; indexOfCard++)
                    Formula.Append(String.Format("{0}:", _formula[indexOfCard]));
                return Formula.Remove(Formula.Length - 1, 1).ToString();
            }
        }
        #endregion

        #region CountPowers
        /// <summary>
        /// Counts the matches of the collapse scan in runs. Here startIndexOfNextCard is the
        /// earlier card, indexOfCard is the live card two places after it and stopIndexOfChain ends
        /// the dropped prefix, with the same drop-and-step-back moves as ChekChainOfEvents. A run
        /// starts at a match and takes in every later match whose later card is not past the later
        /// card of the run's first match, which covers the rechecks caused by stepping back. Each
        /// entry of power is the match count of one run.
        /// </summary>
        void CountPower()
        {
            List<int> power = new List<int>();
            int indexOfCard = 2;
            int startIndexOfNextCard = 0;
            // Holds the later card of the current run's first match; its start value 2 equals the
            // first later card, so a match on the first comparison opens run 0 without a rise.
            int startIndexOfChain = 2;
            // Index of the current run. It can fall to -1 after a miss on the first comparison,
            // but the next later card is past position 2, which raises it back to 0 before any
            // match is counted.
            int number = 0;
            int stopIndexOfChain = -1;
            bool[] hand = new bool[_length];
            bool flag = false;
            while (startIndexOfNextCard < _length - 2)
            {
                // Moving the later card past the run's first later card provisionally opens the
                // next run, and flag false records that no match has been counted in it yet.
                if (indexOfCard > startIndexOfChain)
                {
                    flag = false;
                    number++;
                }
                if (Card.IsSuitOrRankSame(ref _IntPermutation[startIndexOfNextCard], ref _IntPermutation[indexOfCard]))
                {
                    // The first match of a run fixes the boundary that later matches are measured
                    // against.
                    if (!flag)
                    {
                        startIndexOfChain = indexOfCard;
                        flag = true;
                    }
                    // number rises by at most one per step and only stays raised after a match, so
                    // a single Add always provides the slot.
                    if (power.Count <= number)
                        power.Add(0);
                    power[number]++;
                    // From here the drop, step-back and recompute moves mirror ChekChainOfEvents,
                    // with the roles of the two index names swapped.
                    hand[startIndexOfNextCard] = true;
                    while (hand[stopIndexOfChain + 1])
                        stopIndexOfChain++;
                    while (startIndexOfNextCard > 0 && startIndexOfNextCard > stopIndexOfChain && hand[startIndexOfNextCard])
                        startIndexOfNextCard--;
                    if (startIndexOfNextCard != 0 && startIndexOfNextCard > stopIndexOfChain)
                        startIndexOfNextCard--;
                    while (startIndexOfNextCard > 0 && startIndexOfNextCard > stopIndexOfChain && hand[startIndexOfNextCard])
                        startIndexOfNextCard--;
                    if (startIndexOfNextCard < stopIndexOfChain)
                        startIndexOfNextCard = stopIndexOfChain;
                    while (hand[startIndexOfNextCard])
                        startIndexOfNextCard++;
                    indexOfCard = startIndexOfNextCard + 1;
                    while (indexOfCard < _length && hand[indexOfCard])
                        indexOfCard++;
                    indexOfCard++;
                    while (indexOfCard < _length && hand[indexOfCard])
                        indexOfCard++;
                }
                else
                {
                    startIndexOfNextCard++;
                    while (startIndexOfNextCard < _length - 2 && hand[startIndexOfNextCard])
                        startIndexOfNextCard++;
                    if (startIndexOfNextCard < _length - 2)
                    {
                        indexOfCard = startIndexOfNextCard + 1;
                        while (hand[indexOfCard])
                            indexOfCard++;
                        indexOfCard++;
                        while (hand[indexOfCard])
                            indexOfCard++;
                    }
                    // A miss while no match has been counted since the last rise undoes that rise,
                    // so a run index is only used up by a match.
                    if (!flag)
                        number--;
                }
            }
            // The entries sum to the number of dropped cards, which is _length - 2 (34 for the
            // default 36 codes) when ChekChainOfEvents returns true.
            _powers = power.ToArray();
        }
        /// <summary>
        /// Reads as "М(n)=" followed by the run counts separated by dots; with no runs, the Remove
        /// strips the '='.
        /// </summary>
        public string Power
        {
            get
            {
                CountPower();
                StringBuilder Power = new StringBuilder();
                Power.Append(String.Format("М({0})=", _powers.Length));
                for (int indexOfCard = 0; indexOfCard < _powers.Length; indexOfCard++)
                {
                    Power.Append(String.Format("{0}.", _powers[indexOfCard]));
                }
                return Power.Remove(Power.Length - 1, 1).ToString();
            }
        }
        #endregion

        #region CountLevels
        /// <summary>
        /// Sums each card's rank minus 4 per group. A group ends at each card that matches the card
        /// two places before it in the original order, the same split as the "&gt; &lt;" separators
        /// of ChainOfEventsToString. Example: a group with ranks 2, 5 and 7 sums to -2 + 1 + 3 = 2.
        /// </summary>
        void CountLevels()
        {
            List<int> levels = new List<int>();
            for (int indexOfCard = 0, number = 0; indexOfCard < _length; indexOfCard++)
            {
                // A group's entry is created on its first card, so a match on the very last card
                // opens no empty entry, and any non-empty deck yields at least one entry.
                if (levels.Count <= number)
                    levels.Add(0);
                levels[number] += (_IntPermutation[indexOfCard] % Card.TraditionalCountOfRanks) - 4;
                if (indexOfCard >= 2 && Card.IsSuitOrRankSame(ref _IntPermutation[indexOfCard - 2], ref _IntPermutation[indexOfCard]))
                    number++;
            }
            _levels = levels.ToArray();
        }
        /// <summary>
        /// Reads as "У(n)=" followed by the group sums separated by semicolons, with the trailing
        /// separator removed.
        /// </summary>
        public string Levels
        {
            get
            {
                CountLevels();
                StringBuilder Levels = new StringBuilder();
                int i;
                Levels.Append(String.Format("У({0})=", _levels.Length));
                for (i = 0; i < _levels.Length; i++)
                {
                    Levels.Append(String.Format("{0};", _levels[i]));
                }
                return Levels.Remove(Levels.Length - 1, 1).ToString();
            }
        }
        #endregion

        #region Hexagrams
        /// <summary>
        /// Marks bits in h36 with the same collapse scan, placing each bit through the DefPermHex
        /// table rather than by deck position. It then lays the bits out as a rank-by-suit grid in
        /// _hexes[1], and for three pairs of ranks it may rewrite the first rank of the pair. It
        /// walks Card.TraditionalLength positions rather than _length, so the deck must hold at
        /// least that many codes.
        /// </summary>
        void CountHexagrams()
        {
            // Maps bit slots to card codes: slot k is set when the card being marked has code
            // DefPermHex[k].
            int[] DefPermHex = new int[] {
							03, 01, 00, 02, 04, 06, 05, 07, 8,
                            12, 10, 09, 11, 13, 15, 14, 16, 17,
							21, 19, 18, 20, 22, 24, 23, 25, 26,
                            30, 28, 27, 29, 31, 33, 32, 34, 35
                        };
            int indexOfCard;
            int startIndexOfNextCard = 2;
            int indexOfSimilarCard = 0;
            int startIndexOfChain = -1;
            int rank;
            int suit;
            // Sized from Card.TraditionalLength to match the scan bound below.
            bool[] hand = new bool[Card.TraditionalLength];
            // Row 0 holds the suit bits of the first rank of a pair, and row 1 holds those of the
            // second rank.
            int[,] MasAr = new int[2, Card.TraditionalCountOfSuits];
            // h36 is a field, so bits from an earlier call are cleared before marking.
            Array.Clear(h36, 0, h36.Length);
            while (indexOfSimilarCard < Card.TraditionalLength - 2)
            {
                if (Card.IsSuitOrRankSame(ref _IntPermutation[indexOfSimilarCard],
                    ref _IntPermutation[startIndexOfNextCard]))
                {
                    // As in ChainOfEventsToString, the middle card of the matched pair is marked.
                    // The linear search finds its slot in DefPermHex and sets nothing if the code
                    // is absent.
                    int sum = startIndexOfNextCard - 1;
                    while (hand[sum])
                        sum--;
                    for (indexOfCard = 0; indexOfCard < Card.TraditionalLength; indexOfCard++)
                        if (_IntPermutation[sum] == DefPermHex[indexOfCard])
                        {
                            h36[indexOfCard] = 1;
                            break;
                        }
                    hand[indexOfSimilarCard] = true;
                    while (hand[startIndexOfChain + 1])
                        startIndexOfChain++;
                    while (indexOfSimilarCard > 0 && indexOfSimilarCard > startIndexOfChain && hand[indexOfSimilarCard])
                        indexOfSimilarCard--;
                    if (indexOfSimilarCard != 0 && indexOfSimilarCard > startIndexOfChain)
                        indexOfSimilarCard--;
                    while (indexOfSimilarCard > 0 && indexOfSimilarCard > startIndexOfChain && hand[indexOfSimilarCard])
                        indexOfSimilarCard--;
                    if (indexOfSimilarCard < startIndexOfChain)
                        indexOfSimilarCard = startIndexOfChain;
                    while (hand[indexOfSimilarCard])
                        indexOfSimilarCard++;
                    startIndexOfNextCard = indexOfSimilarCard + 1;
                    while (startIndexOfNextCard < Card.TraditionalLength && hand[startIndexOfNextCard])
                        startIndexOfNextCard++;
                    startIndexOfNextCard++;
                    while (startIndexOfNextCard < Card.TraditionalLength && hand[startIndexOfNextCard])
                        startIndexOfNextCard++;
                }
                else
                {
                    indexOfSimilarCard++;
                    while (indexOfSimilarCard < Card.TraditionalLength - 2 && hand[indexOfSimilarCard])
                        indexOfSimilarCard++;
                    if (indexOfSimilarCard < Card.TraditionalLength - 2)
                    {
                        startIndexOfNextCard = indexOfSimilarCard + 1;
                        while (hand[startIndexOfNextCard])
                            startIndexOfNextCard++;
                        startIndexOfNextCard++;
                        while (hand[startIndexOfNextCard])
                            startIndexOfNextCard++;
                    }
                }
            }
            // The last card is always marked, like the always-unbracketed last card in
            // ChainOfEventsToString.
            indexOfCard = 0;
            for (; indexOfCard < Card.TraditionalLength; indexOfCard++)
                if (_IntPermutation[Card.TraditionalLength - 1] == DefPermHex[indexOfCard])
                {
                    h36[indexOfCard] = 1;
                    break;
                }
            // Lays h36 out so that _hexes[1, rank, suit] is bit Card.TraditionalCountOfRanks *
            // suit + rank, giving each suit one consecutive block of bits.
            suit = 0;
            while (suit < Card.TraditionalCountOfSuits)
            {
                rank = 0;
                for (; rank < Card.TraditionalCountOfRanks; rank++)
                    _hexes[1, rank, suit] = h36[Card.TraditionalCountOfRanks * suit + rank];
                suit++;
            }
            rank = 0;
            // The two remaps make exactly three passes, with rank 0, 2 and 5, pairing rank 0 with
            // 1, 2 with 3, and 5 with 6. After the pass at 0, rank++ gives 1, which becomes 2;
            // after 2 it gives 3, which becomes 5; after 5 it reaches 6 and the loop ends.
            for (; rank < 6; rank++)
            {
                rank = rank == 1 ? 2 : rank;
                rank = rank == 3 ? 5 : rank;
                suit = 0;
                while (suit < Card.TraditionalCountOfSuits)
                {
                    // Copies both ranks of the pair for every suit.
                    MasAr[0, suit] = _hexes[1, rank, suit];
                    MasAr[1, suit] = _hexes[1, rank + 1, suit];
                    suit++;
                }
                // A fixed XOR of products over the eight bits of the pair, so the result is 0 or 1
                // as long as every bit is 0 or 1, which holds because h36 and the rewritten rows
                // contain only 0 and 1. The field keeps only the value from the last pass, ranks 5
                // and 6.
                NeedBalanceAndCanBalance = (MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[1, 1] * MasAr[1, 3]) ^
                                           (MasAr[1, 1] * MasAr[1, 2]) ^
                                           (MasAr[1, 0] * MasAr[1, 3]) ^
                                           (MasAr[1, 0] * MasAr[1, 2]) ^
                                           (MasAr[1, 0] * MasAr[1, 1]) ^
                                           (MasAr[0, 3] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 3] * MasAr[1, 1] * MasAr[1, 3]) ^
                                           (MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 3]) ^
                                           (MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 1] * MasAr[1, 2]) ^
                                           (MasAr[0, 2] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 2] * MasAr[1, 1] * MasAr[1, 2]) ^
                                           (MasAr[0, 2] * MasAr[1, 0] * MasAr[1, 2]) ^
                                           (MasAr[0, 2] * MasAr[1, 0] * MasAr[1, 1] * MasAr[1, 3]) ^
                                           (MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 1]) ^
                                           (MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 1] * MasAr[1, 3]) ^
                                           (MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 1] * MasAr[1, 2]) ^
                                           (MasAr[0, 1] * MasAr[1, 1] * MasAr[1, 3]) ^
                                           (MasAr[0, 1] * MasAr[1, 1] * MasAr[1, 2]) ^
                                           (MasAr[0, 1] * MasAr[1, 0] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 1] * MasAr[1, 0] * MasAr[1, 1]) ^
                                           (MasAr[0, 1] * MasAr[0, 3] * MasAr[1, 1] * MasAr[1, 3]) ^
                                           (MasAr[0, 1] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 2]) ^
                                           (MasAr[0, 1] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 1] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 1] * MasAr[1, 2]) ^
                                           (MasAr[0, 1] * MasAr[0, 2] * MasAr[1, 1] * MasAr[1, 2]) ^
                                           (MasAr[0, 1] * MasAr[0, 2] * MasAr[1, 0] * MasAr[1, 3]) ^
                                           (MasAr[0, 1] * MasAr[0, 2] * MasAr[1, 0] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 1] * MasAr[0, 2] * MasAr[1, 0] * MasAr[1, 1] * MasAr[1, 3]) ^
                                           (MasAr[0, 1] * MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 1] * MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 1] * MasAr[1, 3]) ^
                                           (MasAr[0, 1] * MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 1] * MasAr[1, 2]) ^
                                           (MasAr[0, 1] * MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 1] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 1] * MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 3]) ^
                                           (MasAr[0, 1] * MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 2]) ^
                                           (MasAr[0, 1] * MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 1] * MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 1]) ^
                                           (MasAr[0, 1] * MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 1] * MasAr[1, 3]) ^
                                           (MasAr[0, 1] * MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 1] * MasAr[1, 2]) ^
                                           (MasAr[0, 0] * MasAr[1, 1] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[1, 0] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[1, 0] * MasAr[1, 2]) ^
                                           (MasAr[0, 0] * MasAr[1, 0] * MasAr[1, 1]) ^
                                           (MasAr[0, 0] * MasAr[0, 3] * MasAr[1, 1] * MasAr[1, 2]) ^
                                           (MasAr[0, 0] * MasAr[0, 3] * MasAr[1, 1] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 1] * MasAr[1, 2]) ^
                                           (MasAr[0, 0] * MasAr[0, 2] * MasAr[1, 1] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 2] * MasAr[1, 1] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 2] * MasAr[1, 0] * MasAr[1, 2]) ^
                                           (MasAr[0, 0] * MasAr[0, 2] * MasAr[1, 0] * MasAr[1, 1] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 1] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 1] * MasAr[1, 2]) ^
                                           (MasAr[0, 0] * MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 1] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 2]) ^
                                           (MasAr[0, 0] * MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 1]) ^
                                           (MasAr[0, 0] * MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 1] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 2] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 1] * MasAr[1, 2]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[1, 1] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[1, 0] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[1, 0] * MasAr[1, 1]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[0, 3] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[0, 3] * MasAr[1, 1] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[0, 3] * MasAr[1, 1] * MasAr[1, 2]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[0, 3] * MasAr[1, 1] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 2]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 1]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 1] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[0, 3] * MasAr[1, 0] * MasAr[1, 1] * MasAr[1, 2]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[0, 2] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[0, 2] * MasAr[1, 1] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[0, 2] * MasAr[1, 1] * MasAr[1, 2]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[0, 2] * MasAr[1, 1] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[0, 2] * MasAr[1, 0] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[0, 2] * MasAr[1, 0] * MasAr[1, 2]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[0, 2] * MasAr[1, 0] * MasAr[1, 2] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[0, 2] * MasAr[1, 0] * MasAr[1, 1]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[0, 2] * MasAr[1, 0] * MasAr[1, 1] * MasAr[1, 3]) ^
                                           (MasAr[0, 0] * MasAr[0, 1] * MasAr[0, 2] * MasAr[1, 0] * MasAr[1, 1] * MasAr[1, 2]);
                // Only pairs where the polynomial gives 1 are adjusted; Hex1 and Hex2 are working
                // copies of the first and second rank's suit bits.
                if (NeedBalanceAndCanBalance == 1)
                {
                    int[] Hex1 = new int[Card.TraditionalCountOfSuits];
                    int[] Hex2 = new int[Card.TraditionalCountOfSuits];
                    int Parameter = 0;
                    while (Parameter < Card.TraditionalCountOfSuits)
                    {
                        Hex1[Parameter] = MasAr[0, Parameter];
                        Hex2[Parameter] = MasAr[1, Parameter];
                        Parameter++;
                    }
                    //представляємо гексаграм 1 у формі абсолютного
                    int sumGex1 = Hex1[0] + Hex1[1] + Hex1[2] + Hex1[3];
                    // With three or four ones in the first rank, the steps below work out to Hex1
                    // AND Hex2 for each suit: inversion, add with bump, increment, modulo and a
                    // final inversion. Example: Hex1 1,1,1,0 with Hex2 1,0,1,1 gives 1,0,1,0.
                    if (sumGex1 == 3 || sumGex1 == 4)
                    {
                        Parameter = 0;
                        while (Parameter < Card.TraditionalCountOfSuits)
                        {
                            // Inverts the first rank so that the shared steps below can be reused.
                            Hex1[Parameter] = (Hex1[Parameter] + 1) % 2;
                            Parameter++;
                        }
                        // кожну лінію 1-го плюсуємо з відповідною лініє 2-го,
                        // таким чином вони протирічлять в залежності від типу гексаграму.
                        Parameter = 0;
                        while (Parameter < Card.TraditionalCountOfSuits)
                        {
                            // The bump turns a sum of 1 that came from Hex1 alone into 2. After
                            // the increment and modulo, a suit therefore ends as 0 only when the
                            // possibly inverted Hex1 is 0 and Hex2 is 1.
                            Hex1[Parameter] = Hex1[Parameter] + Hex2[Parameter];
                            if (Hex1[Parameter] == 1 && Hex2[Parameter] == 0)
                                Hex1[Parameter] = Hex1[Parameter] + 1;
                            Parameter++;
                        }
                        Parameter = 0;
                        while (Parameter < Card.TraditionalCountOfSuits)
                        {
                            Hex1[Parameter]++;
                            Parameter++;
                        }
                        Parameter = 0;
                        while (Parameter < Card.TraditionalCountOfSuits)
                        {
                            Hex1[Parameter] = Hex1[Parameter] % 2;
                            Parameter++;
                        }
                        Parameter = 0;
                        while (Parameter < Card.TraditionalCountOfSuits)
                        {
                            // Undoing the first inversion turns the shared result into Hex1 AND
                            // Hex2.
                            Hex1[Parameter] = (Hex1[Parameter] + 1) % 2;
                            Parameter++;
                        }
                    }
                    else
                    {
                        // кожну лінію 1-го плюсуємо з відповідною лініє 2-го,
                        // таким чином вони протирічлять в залежності від типу гексаграму.
                        Parameter = 0;
                        // Without the inversions, the same steps give Hex1 OR NOT Hex2 for each
                        // suit. Example: Hex1 1,0,0,0 with Hex2 0,1,0,1 gives 1,0,1,0.
                        while (Parameter < Card.TraditionalCountOfSuits)
                        {
                            Hex1[Parameter] = Hex1[Parameter] + Hex2[Parameter];
                            if (Hex1[Parameter] == 1 && Hex2[Parameter] == 0)
                                Hex1[Parameter] = Hex1[Parameter] + 1;
                            Parameter++;
                        }
                        Parameter = 0;
                        while (Parameter < Card.TraditionalCountOfSuits)
                        {
                            Hex1[Parameter]++;
                            Parameter++;
                        }
                        Parameter = 0;
                        while (Parameter < Card.TraditionalCountOfSuits)
                        {
                            Hex1[Parameter] = Hex1[Parameter] % 2;
                            Parameter++;
                        }
                    }
                    // Number of ones in the adjusted first rank.
                    int sumBalanced = Hex1[0] + Hex1[1] + Hex1[2] + Hex1[3];
                    // The adjusted row is kept if it has two ones, if a row of four ones became
                    // three, or if a row of no ones became one; otherwise MasAr[0] keeps the
                    // original bits. && binds tighter than ||, so sumBalanced == 2 alone is
                    // enough.
                    if (sumGex1 == 4 && sumBalanced == 3 || sumBalanced == 2 || sumGex1 == 0 && sumBalanced == 1)
                    {
                        Parameter = 0;
                        while (Parameter < Card.TraditionalCountOfSuits)
                        {
                            // Replaces the first rank's bits with the adjusted row.
                            MasAr[0, Parameter] = Hex1[Parameter];
                            Parameter++;
                        }
                    }
                    // Writes the first rank of the pair back into _hexes[1]; when the row was not
                    // kept, this rewrites the same bits. The second rank of the pair is never
                    // changed.
                    suit = 0;
                    for (; suit < Card.TraditionalCountOfSuits; suit++)
                        _hexes[1, rank, suit] = MasAr[0, suit];
                }
            }
        }
        /// <summary>
        /// Looks up a six-value pattern among 63 explicit cases and returns the number of the first
        /// case that matches. Any other input, including values other than 0 and 1, returns 64.
        /// Only six[0] to six[5] are read, so the array needs at least six entries.
        /// </summary>
        int HexagramInNumber(int[] six)
        {
            if (six[0] == 1 && six[1] == 1 && six[2] == 1 && six[3] == 1 && six[4] == 1 && six[5] == 1)
                return 1;
            else if (six[0] == 0 && six[1] == 0 && six[2] == 0 && six[3] == 0 && six[4] == 0 && six[5] == 0)
                return 2;
            else if (six[0] == 1 && six[1] == 0 && six[2] == 0 && six[3] == 0 && six[4] == 1 && six[5] == 0)
                return 3;
            else if (six[0] == 0 && six[1] == 1 && six[2] == 0 && six[3] == 0 && six[4] == 0 && six[5] == 1)
                return 4;
            else if (six[0] == 1 && six[1] == 1 && six[2] == 1 && six[3] == 0 && six[4] == 1 && six[5] == 0)
                return 5;
            else if (six[0] == 0 && six[1] == 1 && six[2] == 0 && six[3] == 1 && six[4] == 1 && six[5] == 1)
                return 6;
            else if (six[0] == 0 && six[1] == 1 && six[2] == 0 && six[3] == 0 && six[4] == 0 && six[5] == 0)
                return 7;
            else if (six[0] == 0 && six[1] == 0 && six[2] == 0 && six[3] == 0 && six[4] == 1 && six[5] == 0)
                return 8;
            else if (six[0] == 1 && six[1] == 1 && six[2] == 1 && six[3] == 0 && six[4] == 1 && six[5] == 1)
                return 9;
            else if (six[0] == 1 && six[1] == 1 && six[2] == 0 && six[3] == 1 && six[4] == 1 && six[5] == 1)
                return 10;
            else if (six[0] == 1 && six[1] == 1 && six[2] == 1 && six[3] == 0 && six[4] == 0 && six[5] == 0)
                return 11;
            else if (six[0] == 0 && six[1] == 0 && six[2] == 0 && six[3] == 1 && six[4] == 1 && six[5] == 1)
                return 12;
            else if (six[0] == 1 && six[1] == 0 && six[2] == 1 && six[3] == 1 && six[4] == 1 && six[5] == 1)
                return 13;
            else if (six[0] == 1 && six[1] == 1 && six[2] == 1 && six[3] == 1 && six[4] == 0 && six[5] == 1)
                return 14;
            else if (six[0] == 0 && six[1] == 0 && six[2] == 1 && six[3] == 0 && six[4] == 0 && six[5] == 0)
                return 15;
            else if (six[0] == 0 && six[1] == 0 && six[2] == 0 && six[3] == 1 && six[4] == 0 && six[5] == 0)
                return 16;
            else if (six[0] == 1 && six[1] == 0 && six[2] == 0 && six[3] == 1 && six[4] == 1 && six[5] == 0)
                return 17;
            else if (six[0] == 0 && six[1] == 1 && six[2] == 1 && six[3] == 0 && six[4] == 0 && six[5] == 1)
                return 18;
            else if (six[0] == 1 && six[1] == 1 && six[2] == 0 && six[3] == 0 && six[4] == 0 && six[5] == 0)
                return 19;
            else if (six[0] == 0 && six[1] == 0 && six[2] == 0 && six[3] == 0 && six[4] == 1 && six[5] == 1)
                return 20;
            else if (six[0] == 1 && six[1] == 0 && six[2] == 0 && six[3] == 1 && six[4] == 0 && six[5] == 1)
                return 21;
            else if (six[0] == 1 && six[1] == 0 && six[2] == 1 && six[3] == 0 && six[4] == 0 && six[5] == 1)
                return 22;
            else if (six[0] == 0 && six[1] == 0 && six[2] == 0 && six[3] == 0 && six[4] == 0 && six[5] == 1)
                return 23;
            else if (six[0] == 1 && six[1] == 0 && six[2] == 0 && six[3] == 0 && six[4] == 0 && six[5] == 0)
                return 24;
            else if (six[0] == 1 && six[1] == 0 && six[2] == 0 && six[3] == 1 && six[4] == 1 && six[5] == 1)
                return 25;
            else if (six[0] == 1 && six[1] == 1 && six[2] == 1 && six[3] == 0 && six[4] == 0 && six[5] == 1)
                return 26;
            else if (six[0] == 1 && six[1] == 0 && six[2] == 0 && six[3] == 0 && six[4] == 0 && six[5] == 1)
                return 27;
            else if (six[0] == 0 && six[1] == 1 && six[2] == 1 && six[3] == 1 && six[4] == 1 && six[5] == 0)
                return 28;
            else if (six[0] == 0 && six[1] == 1 && six[2] == 0 && six[3] == 0 && six[4] == 1 && six[5] == 0)
                return 29;
            else if (six[0] == 1 && six[1] == 0 && six[2] == 1 && six[3] == 1 && six[4] == 0 && six[5] == 1)
                return 30;
            else if (six[0] == 0 && six[1] == 0 && six[2] == 1 && six[3] == 1 && six[4] == 1 && six[5] == 0)
                return 31;
            else if (six[0] == 0 && six[1] == 1 && six[2] == 1 && six[3] == 1 && six[4] == 0 && six[5] == 0)
                return 32;
            else if (six[0] == 0 && six[1] == 0 && six[2] == 1 && six[3] == 1 && six[4] == 1 && six[5] == 1)
                return 33;
            else if (six[0] == 1 && six[1] == 1 && six[2] == 1 && six[3] == 1 && six[4] == 0 && six[5] == 0)
                return 34;
            else if (six[0] == 0 && six[1] == 0 && six[2] == 0 && six[3] == 1 && six[4] == 0 && six[5] == 1)
                return 35;
            else if (six[0] == 1 && six[1] == 0 && six[2] == 1 && six[3] == 0 && six[4] == 0 && six[5] == 0)
                return 36;
            else if (six[0] == 1 && six[1] == 0 && six[2] == 1 && six[3] == 0 && six[4] == 1 && six[5] == 1)
                return 37;
            else if (six[0] == 1 && six[1] == 1 && six[2] == 0 && six[3] == 1 && six[4] == 0 && six[5] == 1)
                return 38;
            else if (six[0] == 0 && six[1] == 0 && six[2] == 1 && six[3] == 0 && six[4] == 1 && six[5] == 0)
                return 39;
            else if (six[0] == 0 && six[1] == 1 && six[2] == 0 && six[3] == 1 && six[4] == 0 && six[5] == 0)
                return 40;
            else if (six[0] == 1 && six[1] == 1 && six[2] == 0 && six[3] == 0 && six[4] == 0 && six[5] == 1)
                return 41;
            else if (six[0] == 1 && six[1] == 0 && six[2] == 0 && six[3] == 0 && six[4] == 1 && six[5] == 1)
                return 42;
            else if (six[0] == 1 && six[1] == 1 && six[2] == 1 && six[3] == 1 && six[4] == 1 && six[5] == 0)
                return 43;
            else if (six[0] == 0 && six[1] == 1 && six[2] == 1 && six[3] == 1 && six[4] == 1 && six[5] == 1)
                return 44;
            else if (six[0] == 0 && six[1] == 0 && six[2] == 0 && six[3] == 1 && six[4] == 1 && six[5] == 0)
                return 45;
            else if (six[0] == 0 && six[1] == 1 && six[2] == 1 && six[3] == 0 && six[4] == 0 && six[5] == 0)
                return 46;
            else if (six[0] == 0 && six[1] == 1 && six[2] == 0 && six[3] == 1 && six[4] == 1 && six[5] == 0)
                return 47;
            else if (six[0] == 0 && six[1] == 1 && six[2] == 1 && six[3] == 0 && six[4] == 1 && six[5] == 0)
                return 48;
            else if (six[0] == 1 && six[1] == 0 && six[2] == 1 && six[3] == 1 && six[4] == 1 && six[5] == 0)
                return 49;
            else if (six[0] == 0 && six[1] == 1 && six[2] == 1 && six[3] == 1 && six[4] == 0 && six[5] == 1)
                return 50;
            else if (six[0] == 1 && six[1] == 0 && six[2] == 0 && six[3] == 1 && six[4] == 0 && six[5] == 0)
                return 51;
            else if (six[0] == 0 && six[1] == 0 && six[2] == 1 && six[3] == 0 && six[4] == 0 && six[5] == 1)
                return 52;
            else if (six[0] == 0 && six[1] == 0 && six[2] == 1 && six[3] == 0 && six[4] == 1 && six[5] == 1)
                return 53;
            else if (six[0] == 1 && six[1] == 1 && six[2] == 0 && six[3] == 1 && six[4] == 0 && six[5] == 0)
                return 54;
            else if (six[0] == 1 && six[1] == 0 && six[2] == 1 && six[3] == 1 && six[4] == 0 && six[5] == 0)
                return 55;
            else if (six[0] == 0 && six[1] == 0 && six[2] == 1 && six[3] == 1 && six[4] == 0 && six[5] == 1)
                return 56;
            else if (six[0] == 0 && six[1] == 1 && six[2] == 1 && six[3] == 0 && six[4] == 1 && six[5] == 1)
                return 57;
            else if (six[0] == 1 && six[1] == 1 && six[2] == 0 && six[3] == 1 && six[4] == 1 && six[5] == 0)
                return 58;
            else if (six[0] == 0 && six[1] == 1 && six[2] == 0 && six[3] == 0 && six[4] == 1 && six[5] == 1)
                return 59;
            else if (six[0] == 1 && six[1] == 1 && six[2] == 0 && six[3] == 0 && six[4] == 1 && six[5] == 0)
                return 60;
            else if (six[0] == 1 && six[1] == 1 && six[2] == 0 && six[3] == 0 && six[4] == 1 && six[5] == 1)
                return 61;
            else if (six[0] == 0 && six[1] == 0 && six[2] == 1 && six[3] == 1 && six[4] == 0 && six[5] == 0)
                return 62;
            else if (six[0] == 1 && six[1] == 0 && six[2] == 1 && six[3] == 0 && six[4] == 1 && six[5] == 0)
                return 63;
            else
                return 64;
        }
        /// <summary>
        /// Recomputes the bits, copies the unadjusted h36 into _hexes[0] with the same rank-by-suit
        /// layout, and prints "H1:" with one "h(suit)=" entry per suit. Each entry holds every rank
        /// bit, then the lookup number in parentheses. An H2 line built the same way from _hexes[1]
        /// follows only when the last pass of CountHexagrams left NeedBalanceAndCanBalance at 1.
        /// </summary>
        public string Hexagrams
        {
            get
            {
                CountHexagrams();
                StringBuilder Hexagrams = new StringBuilder();
                int j, i, line;
                int[] DefaultHexagram = new int[6];
                // Fills layer 0 from h36 here, after CountHexagrams has cleared and rebuilt it.
                for (j = 0; j < Card.TraditionalCountOfSuits; j++)
                {
                    for (i = 0; i < Card.TraditionalCountOfRanks; i++)
                        _hexes[0, i, j] = h36[Card.TraditionalCountOfRanks * j + i];
                }
                Hexagrams.Append("H1:");
                for (j = 0; j < Card.TraditionalCountOfSuits; j++)
                {
                    line = 0;
                    Hexagrams.Append(String.Format("h({0})=", Card.Suits[j]));
                    for (i = 0; i < Card.TraditionalCountOfRanks; i++)
                    {
                        Hexagrams.Append(_hexes[0, i, j].ToString());
                        // Ranks 1, 3 and 6, the second rank of each pair handled in
                        // CountHexagrams, are printed but left out of the six-value pattern; the
                        // remaining ranks fill the six slots in order.
                        if (i != 1 && i != 3 && i != 6)
                        {
                            DefaultHexagram[line] = _hexes[0, i, j];
                            line++;
                        }
                    }
                    // Example: a suit whose bits over ranks 0 to 8 are 1,0,1,0,1,1,0,1,1 yields
                    // the pattern 1,1,1,1,1,1 and appends "(1); ".
                    Hexagrams.Append(String.Format("({0}); ", HexagramInNumber(DefaultHexagram)));
                }
                if (NeedBalanceAndCanBalance == 1)
                {
                    // \r\n puts the H2 line on its own line.
                    Hexagrams.Append("\r\n");
                    Hexagrams.Append("H2:");
                    for (j = 0; j < Card.TraditionalCountOfSuits; j++)
                    {
                        line = 0;
                        Hexagrams.Append(String.Format("h({0})=", Card.Suits[j]));
                        for (i = 0; i < Card.TraditionalCountOfRanks; i++)
                        {
                            Hexagrams.Append(_hexes[1, i, j].ToString());
                            if (i != 1 && i != 3 && i != 6)
                            {
                                DefaultHexagram[line] = _hexes[1, i, j];
                                line++;
                            }
                        }
                        Hexagrams.Append(String.Format("({0}); ", HexagramInNumber(DefaultHexagram)));
                    }
                }
                return Hexagrams.ToString();
            }
        }
        #endregion

        #region ChainOfChanges
        #region DifferenceRank
        /// <summary>
        /// Returns the rank step from a to b; the two -4 offsets cancel, leaving rank(b) - rank(a).
        /// The step is kept when it lies between -4 and 4, raised by Card.TraditionalCountOfRanks
        /// when below -4, and lowered by it when above 4. Example: ranks 1 and 7 give 6, which
        /// becomes 6 minus the rank count.
        /// </summary>
        int DifferenceRank(ref int a, ref int b)
        {
            int c = (b % Card.TraditionalCountOfRanks - 4) - (a % Card.TraditionalCountOfRanks - 4);
            if (c <= 4 && c >= -4)
                return c;
            else
                if (c <= 4 && c < -4)
                return c + Card.TraditionalCountOfRanks;
            else
                return c - Card.TraditionalCountOfRanks;
        }
        #endregion

        #region DifferenceSuit
        /// <summary>
        /// Encodes the ordered suit pair as suit(a) * Card.TraditionalCountOfSuits + suit(b), so
        /// each pair gets its own number from 0 up to the suit count squared minus 1. Example:
        /// suits 1 and 2 give the suit count plus 2.
        /// </summary>
        int DifferenceSuit(ref int a, ref int b)
        {
            return (Card.TraditionalCountOfSuits * ((a - a % Card.TraditionalCountOfRanks) / Card.TraditionalCountOfRanks)) + ((b - b % Card.TraditionalCountOfRanks) / Card.TraditionalCountOfRanks);
        }
        #endregion

        #region CountChainOfChanges
        /// <summary>
        /// Fills row 0 with the rank step and row 1 with the suit-pair code for each neighbouring
        /// pair j and j + 1, so a deck of n codes gives n - 1 columns.
        /// </summary>
        private void CountChainOfChanges()
        {
            _chainofchanges = new int[2, _length - 1];
            int j = 0;
            while (j < _length - 1)
            {
                _chainofchanges[0, j] = DifferenceRank(ref _IntPermutation[j], ref _IntPermutation[j + 1]);
                _chainofchanges[1, j] = DifferenceSuit(ref _IntPermutation[j], ref _IntPermutation[j + 1]);
                j++;
            }
        }
        #endregion

        /// <summary>
        /// Prints each column as the rank step followed by two characters of Card.SuitsCombination
        /// and a space, and the space is also left after the last column.
        /// </summary>
        public string ChainOfChanges
        {
            get
            {
                CountChainOfChanges();
                StringBuilder ChainOfChanges = new StringBuilder();
                int j;
                for (j = 0; j < _length - 1; j++)
                {
                    ChainOfChanges.Append(_chainofchanges[0, j].ToString());
                    // SuitsCombination is read in slots of three characters per suit-pair code, of
                    // which the first two are printed; for example, code 5 reads characters 15 and
                    // 16.
                    ChainOfChanges.Append(Card.SuitsCombination[_chainofchanges[1, j] * 3]);
                    ChainOfChanges.Append(Card.SuitsCombination[_chainofchanges[1, j] * 3 + 1]);
                    ChainOfChanges.Append(' ');
                }
                return ChainOfChanges.ToString();
            }
        }
        #endregion
    }
}
