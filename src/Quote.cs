/*
 * Supplies a one-character string holding a double quote, which the description parsers use.
 */
namespace GameFinder
{
    public static class Quote
    {
        public static string Mark
        {
            get
            {
                return S();
            }
        }
        private static string S()
        {
            return "\"";
        }
    }
}
