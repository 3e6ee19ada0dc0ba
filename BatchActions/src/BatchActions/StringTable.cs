using System.Globalization;

namespace BatchActions
{
    /// <summary>
    /// The table of the program's hidden strings. Their texts are not part of these sources, so
    /// each id stands for itself: GetString returns the id as invariant decimal text.
    /// </summary>
    public static class StringTable
    {
        public static string GetString(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
