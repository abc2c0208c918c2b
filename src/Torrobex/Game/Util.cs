/*
 * Compares two strings with string.Compare, ignoring case if asked.
 */
namespace Torrobex.Game
{
    public static class Util
    {
        public static int StringCompare (string a, string b, bool ignoreCase)
        {
            return string.Compare (a, b, ignoreCase);
        }
    }
}
