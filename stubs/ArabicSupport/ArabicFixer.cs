// Stand-in for ArabicSupport's ArabicFixer: returns the text as it is (shaping Arabic letters is the renderer's work).
namespace ArabicSupport
{
    public static class ArabicFixer
    {
        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
        {
            return str;
        }
    }
}
