/*
 * Builds a log string for any IList: "null" for a null list, otherwise each item's ToString in
 * brackets, comma-separated. For example, items 1, null and 3 give "[1, null, 3]", and an empty
 * list gives "[]".
 */
using System.Collections;
using System.Text;

namespace TaltaTix.Utilities
{
    public static class ListExtension
    {
        /// <summary>Readable form of a list for logs: [a, b, c].</summary>
        public static string GetPrettyString(IList list)
        {
            if (list == null)
            {
                return "null";
            }

            var builder = new StringBuilder("[");
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(", ");
                }
                builder.Append(list[i] == null ? "null" : list[i].ToString());
            }
            return builder.Append(']').ToString();
        }
    }
}
