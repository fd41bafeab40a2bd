/*
 * Parses text to an int with a fallback value.
 */
namespace RopeSwinger.Utils
{
    public static class StringParser
    {
        public static int StringToInt(string value)
        {
            // When parsing fails, TryParse leaves the value 0, so "abc" or null yields 0.
            int.TryParse(value, out int parsedValue);
            return parsedValue;
        }
    }
}
