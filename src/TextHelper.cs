/// <summary>
/// String helpers.
/// </summary>
public static class TextHelper
{
    // The characters of text from index start up to (not including) index end.
    public static string Slice(string text, int start, int end)
    {
        // Slice("S_DAY12", 5, 7) gives "12". An end below start throws.
        return text.Substring(start, end - start);
    }
}
