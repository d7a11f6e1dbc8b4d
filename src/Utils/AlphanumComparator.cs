using System.Collections;

namespace Utils
{
    /// <summary>
    /// Orders Unity objects by name, comparing runs of digits by their number, so Card2 comes
    /// before Card10. Other text is compared ordinally; null sorts first.
    /// </summary>
    public class AlphanumComparator : IComparer
    {
        public int Compare(object x, object y)
        {
            string a = x != null ? ((UnityEngine.Object)x).name : null;
            string b = y != null ? ((UnityEngine.Object)y).name : null;

            if (a == null || b == null)
            {
                return (a == null ? 0 : 1) - (b == null ? 0 : 1);
            }

            int i = 0;
            int j = 0;

            while (i < a.Length && j < b.Length)
            {
                string chunkA = ReadChunk(a, ref i);
                string chunkB = ReadChunk(b, ref j);

                int result;
                if (char.IsDigit(chunkA[0]) && char.IsDigit(chunkB[0]))
                {
                    result = CompareNumbers(chunkA, chunkB);
                }
                else
                {
                    result = string.CompareOrdinal(chunkA, chunkB);
                }

                if (result != 0)
                {
                    return result;
                }
            }

            // The shorter name, whose chunks all matched, comes first.
            return (a.Length - i) - (b.Length - j);
        }

        /// <summary>
        /// Reads the run of digits or of other characters that starts at index.
        /// </summary>
        private static string ReadChunk(string s, ref int index)
        {
            int start = index;
            bool digits = char.IsDigit(s[index]);

            while (index < s.Length && char.IsDigit(s[index]) == digits)
            {
                index++;
            }

            return s.Substring(start, index - start);
        }

        /// <summary>
        /// Compares digit runs of any length by value; equal values with more leading zeros come
        /// last, so no two different names compare equal.
        /// </summary>
        private static int CompareNumbers(string a, string b)
        {
            string trimmedA = a.TrimStart('0');
            string trimmedB = b.TrimStart('0');

            if (trimmedA.Length != trimmedB.Length)
            {
                return trimmedA.Length - trimmedB.Length;
            }

            int result = string.CompareOrdinal(trimmedA, trimmedB);

            return result != 0 ? result : a.Length - b.Length;
        }
    }
}
