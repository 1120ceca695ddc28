/*
 * Normalizes a string to composed form in three passes, all edited in place in one StringBuilder.
 * First, Hangul syllables are split arithmetically into their jamo, and characters found in a
 * sorted lookup table are replaced by their mapped sequence. Second, runs of nonzero-class marks
 * are sorted by class. Third, each character is tried against the nearest preceding class-0
 * character and merged into one code point. DisableBitmap supplies the class for both the sort and
 * the merge, and ReduceStub decides each merge using Hangul arithmetic first and then the
 * ConfigContext tables.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Mivoza.Pdf.Pcl
{
    internal class MemoryConverter
    {
        private const int activeContainer = 0xAC00; // U+AC00 first precomposed Hangul syllable
        private const int node = 4352; //ᄀ U+1100 HANGUL CHOSEONG KIYEOK
        private const int pathID = 4449; //ᅡ U+1161 HANGUL JUNGSEONG A
        private const int previousAddress = 4519; // U+11A7 base for final parts, one before the first
        private const int previousReason = 19; // Number of initial parts
        private const int lockInstance = 21; // Number of medial parts
        private const int addressCount = 28; // Number of final parts (including filler)

        private static readonly int firstData = addressCount * lockInstance; // Number of LV syllables = 588
        private static readonly int fontList = previousReason * firstData; // Number of S = 11172

        internal static string BuildResource(string activeContainer)
        {
            StringBuilder buildStack = new StringBuilder();
            int i;

            // decompose Hangul syllables and mapped characters
            int index;
            char character;
            for (i = 0; i < activeContainer.Length; ++i)
            {
                character = (char)activeContainer[i];
                // The range check runs up to 0xD7AF, but UnregisterDevice hands back code points
                // past the last syllable (index 11172 and above) unchanged.
                if (character >= MemoryConverter.activeContainer && character <= 0xD7AF)
                {
                    buildStack.Append(UnregisterDevice(character));
                    continue;
                }

                // A result of -1 means the character has no entry in the table and is kept as it
                // is.
                index = CleanSymbol(character);
                if (index == -1)
                {
                    buildStack.Append(character);
                    continue;
                }

                buildStack.Append(PluginQueue.activeContainer[index]);
            }

            // reorder NSM
            TogglePlugin(buildStack);

            // compose
            int firstCode = 0;
            int firstClass = 0;
            int thisClass;
            // firstCode tracks the index of the last class-0 character, which is the one a later
            // character may merge into. firstClass holds the class of the character just before i.
            for (i = 0; i < buildStack.Length; ++i)
            {
                thisClass = DisableBitmap(buildStack[i]);
                if (i > 0)
                {
                    // A merge is tried when the previous character is class 0 or has a different
                    // class from this one. Equal nonzero classes block it.
                    if (firstClass == 0 || firstClass != thisClass)
                    {
                        char first = buildStack[firstCode];
                        char second = buildStack[i];
                        int combined = ReduceStub(first, second);
                        if (combined != -1)
                        {
                            // The starter is overwritten with the composed code point and the
                            // merged character is removed. i is then stepped back, so the loop
                            // re-examines whatever slid into position i.
                            buildStack[firstCode] = (char)combined;
                            buildStack.Remove(i, 1);
                            --i;
                            // When the starter is again directly before the next character,
                            // nothing lies between them, so firstClass is reset to 0.
                            if (i == firstCode)
                            {
                                firstClass = 0;
                                continue;
                            }
                            firstClass = DisableBitmap(buildStack[i - 1]);
                            continue;
                        }
                    }
                }
                if (thisClass == 0)
                {
                    firstCode = i;
                }
                firstClass = thisClass;
            }

            return buildStack.ToString();
        }

        /// <summary>
        /// Binary search over a flat array of (key, value) pairs stored at even and odd indexes. It
        /// relies on the keys being in ascending order. The search stops with -1 once the window
        /// narrows to a single unmatched slot.
        /// </summary>
        private static int CleanSymbol(char activeContainer)
        {
            int lower = 0;
            int upper = LineType.activeContainer.Length / 2;
            int middle;
            while (true)
            {
                middle = (lower + upper) / 2;
                int hangulChar = LineType.activeContainer[middle * 2];
                if (activeContainer == hangulChar)
                {
                    return LineType.activeContainer[middle * 2 + 1];
                }

                if (middle == lower)
                {
                    return -1;
                }

                if (activeContainer > hangulChar)
                {
                    lower = middle;
                }
                else
                {
                    upper = middle;
                }
            }
        }

        /// <summary>
        /// Two-level lookup: the high byte selects a row through WindowSerializer.node, and the low
        /// byte indexes into that row. A row index of -1 means every character in that 256-block
        /// has class 0. For example, U+0301 gives prefix 3 and suffix 1.
        /// </summary>
        private static int DisableBitmap(char activeContainer)
        {
            int prefix = activeContainer >> 8;
            int suffix = activeContainer & 0xFF;
            int pos = WindowSerializer.node[prefix];
            if (pos > -1)
            {
                return WindowSerializer.activeContainer[pos, suffix];
            }
            return 0;
        }

        /// <summary>
        /// Repeats passes until one makes no swap. Each pass finds a mark whose class is lower than
        /// the class before it and bubbles it left past higher-class characters. Equal classes and
        /// class-0 characters stop the move, so their relative order is kept.
        /// </summary>
        private static void TogglePlugin(StringBuilder activeContainer)
        {
            bool isSorted = false;
            while (!isSorted)
            {
                isSorted = true;
                int fcc = 0;
                if (activeContainer.Length > 0)
                {
                    fcc = DisableBitmap(activeContainer[0]);
                }

                for (int i = 0; i < activeContainer.Length - 1; ++i)
                {
                    int ncc = DisableBitmap(activeContainer[i + 1]);
                    if (ncc != 0 && fcc > ncc)
                    {
                        for (int j = i + 1; j > 0; --j)
                        {
                            if (DisableBitmap(activeContainer[j - 1]) <= ncc)
                            {
                                break;
                            }
                            char temp = activeContainer[j];
                            activeContainer[j] = activeContainer[j - 1];
                            activeContainer[j - 1] = temp;
                            isSorted = false;
                        }
                        // After the bubble, position i+1 holds the character that was at i, so its
                        // class becomes the left-hand class for the next comparison.
                        ncc = fcc;
                    }
                    fcc = ncc;
                }
            }
        }

        /// <summary>
        /// Same two-level byte lookup as DisableBitmap, but against the ConfigContext tables. It
        /// returns -1 when the high byte lies beyond the index table or the block has no row.
        /// </summary>
        private static int HideWindow(char activeContainer)
        {
            if (activeContainer >> 8 >= ConfigContext.addressCount.Length)
            {
                return -1;
            }
            int pos = ConfigContext.addressCount[activeContainer >> 8];
            if (pos == -1)
            {
                return -1;
            }
            return ConfigContext.firstData[pos, activeContainer & 0xFF];
        }

        // Composes two characters into one, returns -1 when they do not compose.
        private static int ReduceStub(char activeContainer, char node)
        {
            int index = ClearBuilder(activeContainer, node);
            if (index != -1)
            {
                return index;
            }

            // The type ranges come from ConfigContext's own constants, not this class's same-named
            // ones. One type range means the first character pairs with exactly one second
            // character, stored in ConfigContext.node. Types from ConfigContext.lockInstance up
            // mean the reverse, stored in ConfigContext.pathID.
            int common_type = HideWindow(activeContainer);
            if (common_type >= ConfigContext.previousReason && common_type < ConfigContext.lockInstance)
            {
                if (node == ConfigContext.node[common_type - ConfigContext.previousReason, 0])
                {
                    return ConfigContext.node[common_type - ConfigContext.previousReason, 1];
                }
                return -1;
            }
            int diff_type2 = HideWindow(node);
            if (diff_type2 >= ConfigContext.lockInstance)
            {
                if (activeContainer == ConfigContext.pathID[diff_type2 - ConfigContext.lockInstance, 0])
                {
                    return ConfigContext.pathID[diff_type2 - ConfigContext.lockInstance, 1];
                }
                return -1;
            }
            // Otherwise both types index a 2D table in which a zero entry means the pair does not
            // compose.
            if (common_type >= 0 && common_type < ConfigContext.previousAddress
                 && diff_type2 >= ConfigContext.previousAddress && diff_type2 < ConfigContext.previousReason)
            {
                char[] mapping = ConfigContext.activeContainer[common_type];
                int jamo = diff_type2 - ConfigContext.previousAddress;
                if (jamo < mapping.Length)
                {
                    char to = mapping[jamo];
                    if (to == 0)
                    {
                        return -1;
                    }

                    return to;
                }
            }

            return -1;
        }

        /// <summary>
        /// Worked example: U+AC01 gives index 1, so l = U+1100, v = U+1161 + 0 = U+1161, and t =
        /// 4519 + 1 = U+11A8. U+AC00 gives t equal to the base, so only two characters are
        /// appended.
        /// </summary>
        private static string UnregisterDevice(char activeContainer)
        {
            int index = activeContainer - MemoryConverter.activeContainer;

            if (index < 0 || index >= fontList)
            {
                return activeContainer.ToString();
            }

            StringBuilder path = new StringBuilder();

            // Decompose into initial, medial and optional final part
            int l = node + index / firstData;
            int v = pathID + (index % firstData) / addressCount;
            int t = previousAddress + index % addressCount;

            path.Append((char) l);
            path.Append((char) v);
            if (t != previousAddress)
            {
                path.Append((char) t);
            }

            return path.ToString();
        }

        /// <summary>
        /// Example: U+1100 followed by U+1161 gives 0xAC00 + (0*21 + 0)*28 = U+AC00. Then U+AC00
        /// followed by U+11A8 gives U+AC01.
        /// </summary>
        private static int ClearBuilder(char activeContainer, char node)
        {
            int lIndex = activeContainer - MemoryConverter.node;
            if (0 <= lIndex && lIndex < previousReason)
            {
                int vIndex = node - pathID;
                if (0 <= vIndex && vIndex < lockInstance)
                {
                    return MemoryConverter.activeContainer + (lIndex * lockInstance + vIndex) * addressCount;
                }
            }

            int conditions = activeContainer - MemoryConverter.activeContainer;
            // Only syllables with no final part (index divisible by 28) accept a final. tIndex 0
            // is excluded because U+11A7 is the base, not a final.
            if (0 <= conditions && conditions < fontList && conditions % addressCount == 0)
            {
                int tIndex = node - previousAddress;
                if (0 < tIndex && tIndex < addressCount)
                {
                    return activeContainer + tIndex;
                }
            }
            return -1;
        }
    }
}
