/*
 * Adds a string check that every character is whitespace, plus an attribute whose constructor
 * discards its string argument.
 */
namespace Descriptors
{
    internal static class StringExtensions
    {
        public static bool IsWhitespace(this string s) {
            // An empty string has no characters to test, so the method returns true.
            foreach (char c in s)
            {
                if (char.IsWhiteSpace(c) == false)
                    return false;
            } return true;
        }

    }

    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }

}
