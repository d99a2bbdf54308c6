/*
 * Builds random layouts of the 36 card numbers used by Card in the Permutation array, following a
 * per-slot template. Each layout is wrapped in a ChainOfEvents, and the builder retries until
 * ChekChainOfEvents accepts it. A constructor picks the builder held by NextCollapseCS: a shuffle
 * that then swaps pinned and requested cards into place, a backtracking search that also checks
 * each card's status from HexTemplate, or a builder that picks matching cards as it lays them.
 * MakeOneceUseTemplate must run before Generate2Permutation and SpecialCreationAlg, because they
 * read the OneceUseTemplate and DontMove fields it refills.
 */
using System;
using System.Collections.Generic;

namespace PMCalculator
{
    /// <summary>
    /// The status a card must end with in the fold; HexTemplate codes 0, 1 and 2 give the first
    /// three.
    /// </summary>
    enum ChkStatus
    {
        dontOnlyCard,
        hvCardLeft,
        hvCardTop,
        /// <summary>
        /// Never taken from HexTemplate; CheckCorreckt turns a card's hvCardLeft into this once
        /// that card's slot matches the second live slot after it.
        /// </summary>
        onlyCard
    }

    class Generator
    {
        /// <summary>
        /// Random picks the shuffle builder with the first constructor and the backtracking builder
        /// with the second; Special picks SpecialAlgorithm with either.
        /// </summary>
        public enum TypeOfGenerator
        {
            Random = 0,
            Special = 1
        }

        /// <summary>
        /// Holds each number from 0 to 35 once. The builders rearrange it in place, and it is the
        /// array handed to ChainOfEvents.
        /// </summary>
        int[] Permutation = new[] {5, 9, 0, 3, 1, 2, 27, 4, 6, 18, 8, 23, 30, 7, 35, 29, 24, 11, 14, 17, 31, 34, 13, 32, 21,
                                   20, 28, 10, 19, 12, 25, 16, 22, 33, 26, 15};
        static Random rand = new Random();
        int CountOfTemplate = 0;
        /// <summary>
        /// Number of slots handed to ChainOfEvents. Generate2Permutation reads slots
        /// LengthOfNeededCoE - 1 and - 3, so this must be at least 3.
        /// </summary>
        int LengthOfNeededCoE;
        int[] Template;
        int[] HexTemplate;
        int CountOfMetaMulty = 0;
        int[] OneceUseTemplate = null;

        /// <summary>
        /// Slots whose card the random swaps must leave in place: the pinned slots plus each slot a
        /// FindAndPaste chain started from.
        /// </summary>
        bool[] DontMove;
        /// <summary>
        /// Last index of the unbroken run of in-hand slots starting at slot 0, as left by the
        /// latest CheckCorreckt; it is -1 when slot 0 is not in hand.
        /// </summary>
        int LeftAbsb = -1;

        int[] Permutation2 = new int[Card.TraditionalLength];
        /// <summary>
        /// The status each card number must have, indexed by card number; it restores dinamicFACT,
        /// the working copy that CheckCorreckt changes, whenever a slot is cleared.
        /// </summary>
        int[] dinamicTASK = new int[Card.TraditionalLength];
        int[] dinamicFACT = new int[Card.TraditionalLength];

        /// <summary>
        /// HexTemplate stays null here, and this constructor never selects the backtracking
        /// builder, which is the only one that reads it.
        /// </summary>
        public Generator(int[] _template, int _lengthOfNeededCoE, TypeOfGenerator _type)
        {
            Template = _template;
            LengthOfNeededCoE = _lengthOfNeededCoE;
            DontMove = new bool[Permutation.Length];
            OneceUseTemplate = new int[Permutation.Length];
            ReCountTemplate();
            if (_type == TypeOfGenerator.Random)
                NextCollapseCS = NextCollapseCS_onlyCardTask;
            else
                NextCollapseCS = NextCollapseCS_SpecialAlgorithm;
        }

        public Generator(int[] _template, int[] hexTemplate, TypeOfGenerator _type)
        {
            LengthOfNeededCoE = Card.TraditionalLength;
            Template = _template;
            DontMove = new bool[LengthOfNeededCoE];
            OneceUseTemplate = new int[LengthOfNeededCoE];
            HexTemplate = hexTemplate;
            ReCountTemplate();
            if (_type == TypeOfGenerator.Random)
                NextCollapseCS = NextCollapseCS_CardTaskAndHexTask;
            else
                NextCollapseCS = NextCollapseCS_SpecialAlgorithm;
        }

        void ReCountTemplate()
        {
            // Template codes: 0-35 pin a card to its slot, 36-39 ask for a suit, 40-48 ask for a
            // rank, 49 is a free slot and 50 expands into a random run of free slots.
            CountOfMetaMulty = Array.FindAll(Template, v => v == 50).Length;
            // Codes 0 to 49 each take exactly one slot, and the slots left over are shared among
            // the 50 codes.
            CountOfTemplate = Array.FindAll(Template, v => v >= 0 && v <= 49).Length;
        }

        void MakeOneceUseTemplate()
        {
            Array.Clear(OneceUseTemplate, 0, OneceUseTemplate.Length);
            Array.Clear(DontMove, 0, DontMove.Length);
            int MetaMultyCounter = 0;
            int TrueCounter = 0;
            for (int t = 0, p = 0; t < Template.Length; t++)
            {
                int code = Template[t];
                if (code >= 0 && code <= 35)
                {
                    OneceUseTemplate[p] = code; DontMove[p] = true; p++;
                }
                else if (code >= 36 && code <= 49)
                {
                    OneceUseTemplate[p] = code; p++;
                }
                else if (code == 50)
                {
                    // The lower bound is the remaining free slots split evenly over the 50 codes
                    // still to come, and the upper bound is all of them, since Next excludes its
                    // upper argument. Example: with 36 slots, CountOfTemplate 30 and two 50 codes,
                    // the first code takes 3 to 6 slots, say 5, and the second gets rand.Next(1,
                    // 2) = 1, which fills all 36.
                    int CountOfPutTemplates = rand.Next((Permutation.Length - CountOfTemplate - TrueCounter) / (CountOfMetaMulty - MetaMultyCounter),
                                                         (Permutation.Length - CountOfTemplate - TrueCounter + 1));
                    TrueCounter += CountOfPutTemplates;
                    MetaMultyCounter++;
                    for (int i = 0; i < CountOfPutTemplates; i++)
                        OneceUseTemplate[p++] = code - 1;

                }
            }
        }
        void Swap(ref int x, ref int y)
        {
            int tmp = x;
            x = y;
            y = tmp;
        }
        /// <summary>
        /// Follows a chain of slots starting at index. Each step finds the first movable slot, not
        /// yet in the chain, whose current card meets the suit request (36 to 39) or rank request
        /// (40 to 48) of the slot before it, then recurses from that slot. The chain ends when no
        /// such slot exists, and its starting slot is then marked DontMove.
        /// </summary>
        int[] FindAndPaste(int index, int[] result)
        {
            if (result == null)
                result = new[] { index };
            int i = 0;
            // A slot coded 49 or pinned meets no request, so the scan runs to the end and closes
            // the chain there.
            while (i == index || DontMove[i] ||
                !((OneceUseTemplate[index] >= 36 && OneceUseTemplate[index] <= 39 &&
                    (Permutation[i] - Permutation[i] % Card.TraditionalCountOfRanks) / Card.TraditionalCountOfRanks == OneceUseTemplate[index] - 36 ||
                    OneceUseTemplate[index] >= 40 && OneceUseTemplate[index] <= 48 &&
                    Permutation[i] % Card.TraditionalCountOfRanks == OneceUseTemplate[index] - 40) &&
                    Array.IndexOf(result, i) == -1))
            {
                i++;
                if (i == OneceUseTemplate.Length)
                {
                    DontMove[result[0]] = true;
                    return result;
                }
            }
            DontMove[result[0]] = true;
            Array.Resize(ref result, result.Length + 1);
            result[result.Length - 1] = i;
            return FindAndPaste(i, result);
        }
        /// <summary>
        /// Lays out one attempt: pinned cards are swapped into their slots, movable slots are
        /// swapped randomly, the last needed slot is nudged to match, and each suit or rank request
        /// is then met by a FindAndPaste chain.
        /// </summary>
        void Generate2Permutation()
        {

            int i;
            int j;
            if (Array.Exists(OneceUseTemplate, b => b >= 0 && b <= 36))
            {
                for (i = 0; i < Permutation.Length; i++)
                {
                    if (OneceUseTemplate[i] >= 0 && OneceUseTemplate[i] <= Permutation.Length - 1)
                    {
                        for (j = 0; j < Permutation.Length; j++)
                            if (Permutation[j] == OneceUseTemplate[i] && i != j)
                            {
                                Swap(ref Permutation[j], ref Permutation[i]);
                                break;
                            }
                    }
                }
            }
            for (i = 0; i < Permutation.Length; i++)
            {
                j = rand.Next(0, Permutation.Length);
                if (!DontMove[i] && !DontMove[j])
                    Swap(ref Permutation[i], ref Permutation[j]);
            }
            // Tries to make the last needed card match the card two places before it by rank or
            // suit, by swapping a card that matches it into the slot two places before it.
            if (!Card.IsSuitOrRankSame(ref Permutation[LengthOfNeededCoE - 1], ref Permutation[LengthOfNeededCoE - 3]) && !DontMove[LengthOfNeededCoE - 3] && !DontMove[LengthOfNeededCoE - 1])
            {
                for (i = 0; i < Permutation.Length; i++)
                    if (Card.IsSuitOrRankSame(ref Permutation[i], ref Permutation[LengthOfNeededCoE - 1]) && !DontMove[i])
                    {
                        Swap(ref Permutation[i], ref Permutation[LengthOfNeededCoE - 3]);
                        break;
                    }
            }
            for (i = 0; i < Permutation.Length; i++)
            {
                if (OneceUseTemplate[i] != 49 && (OneceUseTemplate[i] < 0 || OneceUseTemplate[i] >= Permutation.Length))
                {
                    int[] ind = FindAndPaste(i, null);
                    for (int q = 0; q < ind.Length - 1; q++)
                    {
                        // Rotates the chain: if slots s0, s1 and s2 hold a, b and c, the swaps
                        // leave b in s0 and c in s1, each meeting its slot's request, and put a in
                        // s2.
                        Swap(ref Permutation[ind[q]], ref Permutation[ind[q + 1]]);
                    }
                }
            }
        }
        /// <summary>
        /// True when a sits in arr at any index other than carrIndex; CreatePermutation uses this
        /// so that no two slots take the same place in n.
        /// </summary>
        bool FindCopy(int a, int carrIndex, int[] arr)
        {
            for (int i = 0; i < Card.TraditionalLength; i++)
                if (arr[i] == a && i != carrIndex)
                    return true;
            return false;
        }
        /// <summary>
        /// Judges a triple from the middle card's status dinc2 and the right card's status dinc1. A
        /// dontOnlyCard middle needs c3 and c1 not to match, and a hvCardLeft middle beside a
        /// dontOnlyCard right card allows anything. Every other case, including hvCardLeft beside
        /// hvCardLeft, needs them to match.
        /// </summary>
        bool IsCorrect(int c3, int dinc2, int c1, int dinc1)
        {
            if (dinc2 == (int)ChkStatus.dontOnlyCard)
                return !Card.IsSuitOrRankSame(ref c3, ref c1);
            else if (dinc2 == (int)ChkStatus.hvCardLeft && dinc1 == (int)ChkStatus.hvCardLeft)
                return Card.IsSuitOrRankSame(ref c3, ref c1);
            else if (dinc2 == (int)ChkStatus.hvCardLeft && dinc1 == (int)ChkStatus.dontOnlyCard)
                return true;
            else
                return Card.IsSuitOrRankSame(ref c3, ref c1);
        }



        /// <summary>
        /// Replays folding over the filled part of Permutation2. c3 is a left slot, i is the next
        /// slot not in hand, and c1 is the live slot after i. When c3 and c1 match, slot c3 goes in
        /// hand and statuses change; a rejected triple stops the replay with p set to the slot
        /// CreatePermutation should redo. Returns true when the replay reaches an empty c1 or slot
        /// 34.
        /// </summary>
        bool CheckCorreckt(out int p)
        {
            bool[] hand = new bool[Card.TraditionalLength];
            int c1 = 2;
            int c3 = 0;
            p = -1;
            LeftAbsb = -1;
            while (c3 < Card.TraditionalLength - 2 && Permutation2[c1] != -1)
            {
                // i is the middle slot: the first slot after c3 that is not yet in hand.
                int i = c3 + 1;
                while (hand[i]) i++;
                if (IsCorrect(Permutation2[c3], dinamicFACT[Permutation2[i]], Permutation2[c1], dinamicFACT[Permutation2[c1]]))
                {
                    if (Card.IsSuitOrRankSame(ref Permutation2[c3], ref Permutation2[c1]))
                    {
                        // The left card goes from hvCardLeft to onlyCard, and the middle card from
                        // hvCardTop to hvCardLeft.
                        if (dinamicFACT[Permutation2[c3]] == (int)ChkStatus.hvCardLeft)
                            dinamicFACT[Permutation2[c3]] = (int)ChkStatus.onlyCard;
                        if (dinamicFACT[Permutation2[i]] == (int)ChkStatus.hvCardTop)
                            dinamicFACT[Permutation2[i]] = (int)ChkStatus.hvCardLeft;
                        hand[c3] = true;
                        while (hand[LeftAbsb + 1]) LeftAbsb++;
                        while (c3 > 0 && c3 > LeftAbsb && hand[c3]) c3--;
                        // Steps back two live slots, never past LeftAbsb, because removing c3
                        // changes the triples before it. Example with nothing in hand yet: slots 2
                        // and 4 match, so slot 2 goes in hand, c3 falls to 1 and then 0, and c1
                        // skips slot 2 to become 3, so the triple 0, 1, 3 is checked next.
                        if (c3 != 0 && c3 > LeftAbsb) c3--;
                        while (c3 > 0 && c3 > LeftAbsb && hand[c3]) c3--;
                        if (c3 < LeftAbsb) c3 = LeftAbsb;
                        while (hand[c3]) c3++;
                        c1 = c3 + 1;
                        while (c1 < Card.TraditionalLength && hand[c1]) c1++;
                        c1++;
                        while (c1 < Card.TraditionalLength && hand[c1]) c1++;
                    }
                    else
                    {
                        // There is no match but the triple is allowed, so the raw neighbours i - 1
                        // and i + 1 of the middle slot are tested under its status before c3
                        // advances; with c3 at 0 this test is skipped.
                        if (IsCorrect(Permutation2[i + 1], dinamicFACT[Permutation2[i]], Permutation2[i - 1],
                            dinamicFACT[Permutation2[i - 1]]) || c3 == 0)
                        {
                            c3++;
                            while (c3 < Card.TraditionalLength - 2 && hand[c3]) c3++;
                            if (c3 < Card.TraditionalLength - 2)
                            {
                                c1 = c3 + 1;
                                while (hand[c1]) c1++;
                                c1++;
                                while (hand[c1]) c1++;
                            }
                        }
                        else
                        {
                            p = c3 + 1;
                            return false;
                        }
                    }
                }
                else
                {
                    // The right card of the rejected triple is the one to replace.
                    p = c1;
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Backtracking search: shuffles the card numbers into n, then fills Permutation2 slot by
        /// slot, where p[i] is the place in n used by slot i and m[i] marks a pinned slot. From
        /// slot 2 on, CheckCorreckt replays the folds after each placement, and on failure the
        /// search clears and retries from the slot it names. A layout is kept only when it is full,
        /// its last card's required status is not dontOnlyCard, and LeftAbsb reaches 33.
        /// </summary>
        public void CreatePermutation()
        {
            int i;
            int j;
            // Holds each number from 0 to 35 once, and each run of nine stays within its own
            // suit's numbers.
            int[] k = new int[] { 3, 1, 0, 2, 4, 6, 5, 7, 8, 12, 10, 9, 11, 13, 15, 14, 16, 17, 21, 19, 18, 20, 22, 24, 23, 25, 26, 30, 28, 27, 29, 31, 33, 32, 34, 35 };
            bool fl;
            int[] p = new int[Card.TraditionalLength];
            int[] n = new int[Card.TraditionalLength];
            bool[] m = new bool[Card.TraditionalLength];
            for (i = 0; i < Card.TraditionalLength; i++)
            {
                Permutation2[i] = p[i] = -1;

                switch (HexTemplate[i])
                {
                    case 0: n[i] = k[i]; dinamicFACT[i] = dinamicTASK[i] = (int)ChkStatus.dontOnlyCard; break;
                    case 1: n[i] = k[i]; dinamicFACT[i] = dinamicTASK[i] = (int)ChkStatus.hvCardLeft; break;
                    case 2: n[i] = k[i]; dinamicFACT[i] = dinamicTASK[i] = (int)ChkStatus.hvCardTop; break;
                }
            }
            for (i = 0; i < Card.TraditionalLength; i += Card.TraditionalCountOfRanks)
            {
                Swap(ref n[i], ref n[2 + i]); Swap(ref dinamicTASK[i], ref dinamicTASK[2 + i]); Swap(ref dinamicFACT[i], ref dinamicFACT[2 + i]);
                Swap(ref n[3 + i], ref n[2 + i]); Swap(ref dinamicTASK[3 + i], ref dinamicTASK[2 + i]); Swap(ref dinamicFACT[3 + i], ref dinamicFACT[2 + i]);
                Swap(ref n[6 + i], ref n[5 + i]); Swap(ref dinamicTASK[6 + i], ref dinamicTASK[5 + i]); Swap(ref dinamicFACT[6 + i], ref dinamicFACT[5 + i]);
            }
            // Only n is shuffled; from here on the status arrays are indexed by the card number
            // placed in a slot.
            for (i = 0; i < Card.TraditionalLength; i++)
            {
                j = rand.Next(0, Card.TraditionalLength);
                Swap(ref n[j], ref n[i]);
            }
            MakeOneceUseTemplate();
            // Each pinned slot gets the place of its card in n up front, and m keeps the search
            // from moving it.
            for (i = 0; i < Card.TraditionalLength; i++)
                if (OneceUseTemplate[i] >= 0 && OneceUseTemplate[i] < Card.TraditionalLength)
                    for (j = 0; j < Card.TraditionalLength; j++)
                        if (n[j] == OneceUseTemplate[i])
                        { p[i] = j; m[i] = true; break; }
            for (i = 0; i < Card.TraditionalLength;)
            {
                fl = false;
                do
                {
                    if (!m[i]) p[i]++;
                    // Every position was tried for this slot, so the slot is reset, its card
                    // status restored, and the previous unpinned slot advanced; pinned slots on
                    // the way back are reset too.
                    while (p[i] >= Card.TraditionalLength)
                    {
                        do
                        {
                            if (Permutation2[i] != -1)
                                dinamicFACT[Permutation2[i]] = dinamicTASK[Permutation2[i]];
                            Permutation2[i] = -1;
                            if (!m[i]) p[i] = -1;
                            i--;
                        }
                        while (m[i]);
                        p[i]++;
                    }
                    // The card must be unused and meet the slot's code: 49 takes any card, 0 to 35
                    // only that card, 36 to 39 a suit and 40 to 48 a rank.
                    if (OneceUseTemplate[i] == 49) fl = true;
                    else if (OneceUseTemplate[i] >= 0 && OneceUseTemplate[i] <= Card.TraditionalLength - 1)
                        fl = n[p[i]] == OneceUseTemplate[i];
                    else if (OneceUseTemplate[i] >= 36 && OneceUseTemplate[i] <= 39)
                        fl = (n[p[i]] - n[p[i]] % Card.TraditionalCountOfRanks) / Card.TraditionalCountOfRanks == OneceUseTemplate[i] - 36;
                    else if (OneceUseTemplate[i] >= 40 && OneceUseTemplate[i] <= 48)
                        fl = n[p[i]] % Card.TraditionalCountOfRanks == OneceUseTemplate[i] - 40;
                }
                while (FindCopy(p[i], i, p) || !fl);
                if (p[i] < Card.TraditionalLength)
                    Permutation2[i] = n[p[i]];

                if (i >= 2)
                {
                    int xx = -1;
                    if (CheckCorreckt(out xx))
                    { i++; }
                    else
                    {
                        // A pinned slot cannot change, so the failure moves back to the nearest
                        // unpinned slot.
                        if (xx == i && m[xx])
                        { while (m[xx]) xx--; }
                        if (xx != -1 && xx != i)
                        {
                            // The slot before xx is advanced; where it is pinned, the last
                            // unpinned slot up to xx is advanced instead, and the slots after it
                            // are cleared.
                            i = m[xx - 1] ? xx : xx - 1;
                            while (m[i]) i--;
                            xx = i + 1;
                            while (xx != Card.TraditionalLength && Permutation2[xx] != -1)
                            {
                                dinamicFACT[Permutation2[xx]] = dinamicTASK[Permutation2[xx]];
                                Permutation2[xx] = -1;
                                if (!m[xx])
                                    p[xx] = -1;
                                xx++;
                            }
                        }
                        else
                        {
                            // The current slot will try its next card, so the status of its
                            // present card is restored first.
                            dinamicFACT[Permutation2[xx]] = dinamicTASK[Permutation2[xx]];
                        }
                    }
                }
                else if (i < 2 && dinamicFACT[Permutation2[0]] != (int)ChkStatus.hvCardTop) i++;
                // A full layout is sent back to its last unpinned slot when the last card's
                // required status is dontOnlyCard.
                if (i == Card.TraditionalLength && dinamicTASK[Permutation2[Card.TraditionalLength - 1]] == (int)ChkStatus.dontOnlyCard)
                {
                    i--;
                    while (m[i])
                        i--;
                }
                else if (i == Card.TraditionalLength && LeftAbsb != Card.TraditionalLength - 3)
                {
                    // The layout is also sent back unless slots 0 to 33 all ended in hand in the
                    // last replay.
                    i--;
                    while (m[i])
                        i--;
                }
            }
            // Permutation now refers to the same array as Permutation2, so later CreatePermutation
            // calls rewrite it in place.
            Permutation = Permutation2;
        }

        /// <summary>
        /// Retries whole attempts, with no limit, until ChekChainOfEvents accepts one.
        /// </summary>
        ChainOfEvents NextCollapseCS_onlyCardTask()
        {
            ChainOfEvents CS;
            do
            {
                MakeOneceUseTemplate();
                Generate2Permutation();
                CS = new ChainOfEvents(LengthOfNeededCoE, Permutation);
            }
            while (!CS.ChekChainOfEvents());
            return CS;
        }

        /// <summary>
        /// The layout here always holds 36 cards, so it goes to the one-argument ChainOfEvents
        /// constructor.
        /// </summary>
        ChainOfEvents NextCollapseCS_CardTaskAndHexTask()
        {
            ChainOfEvents CS;
            do
            {
                CreatePermutation();
                CS = new ChainOfEvents(Permutation);
            }
            while (!CS.ChekChainOfEvents());
            return CS;
        }

        ChainOfEvents NextCollapseCS_SpecialAlgorithm()
        {
            ChainOfEvents CS = null;
            do
            {
                MakeOneceUseTemplate();
                SpecialCreationAlg();
                CS = new ChainOfEvents(LengthOfNeededCoE, Permutation);
            } while (!CS.ChekChainOfEvents());
            return CS;
        }

        /// <summary>
        /// One attempt of the special generator: lays Permutation anew from OneceUseTemplate,
        /// every card once. Pinned slots get their cards, each request gets a random card that
        /// meets it, then the other slots, from slot 0 up, get a random card taken from those that
        /// match the card two slots before it whenever one is left, so the layout folds as it is
        /// laid.
        /// </summary>
        void SpecialCreationAlg()
        {
            bool[] laid = new bool[Permutation.Length];
            int i;
            for (i = 0; i < Permutation.Length; i++)
            {
                Permutation[i] = -1;
                if (DontMove[i])
                {
                    Permutation[i] = OneceUseTemplate[i];
                    // laid is indexed by card number, so each pinned card is removed from the
                    // draw.
                    laid[Permutation[i]] = true;
                }
            }
            // Draws a random card not yet laid among those that pass the test, or -1 when there is
            // none.
            int Take(Predicate<int> test)
            {
                List<int> cards = new List<int>();
                for (int c = 0; c < laid.Length; c++)
                    if (!laid[c] && test(c))
                        cards.Add(c);
                if (cards.Count == 0)
                    return -1;
                int card = cards[rand.Next(cards.Count)];
                laid[card] = true;
                return card;
            }
            // A request that no card is left for stays empty and is filled as a free slot.
            for (i = 0; i < Permutation.Length; i++)
            {
                int code = OneceUseTemplate[i];
                if (code >= 36 && code <= 39)
                    Permutation[i] = Take(c => c / Card.TraditionalCountOfRanks == code - 36);
                else if (code >= 40 && code <= 48)
                    Permutation[i] = Take(c => c % Card.TraditionalCountOfRanks == code - 40);
            }
            for (i = 0; i < Permutation.Length; i++)
                if (Permutation[i] == -1)
                {
                    if (i >= 2)
                        Permutation[i] = Take(c => Card.IsSuitOrRankSame(ref c, ref Permutation[i - 2]));
                    if (Permutation[i] == -1)
                        Permutation[i] = Take(c => true);
                }
        }

        /// <summary>
        /// NextCollapseCS holds the builder chosen by the constructor, and each call returns a
        /// newly accepted ChainOfEvents.
        /// </summary>
        public delegate ChainOfEvents PermutationCreator();
        public PermutationCreator NextCollapseCS;


    }
}
