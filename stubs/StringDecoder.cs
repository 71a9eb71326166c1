// Stand-in for the program's string decoder: the owner keeps the literals of
// MainForm hidden, so this returns the string it is given, unchanged.
namespace Notices
{
    public static class StringDecoder
    {
        public static string bp(string text)
        {
            return text;
        }
    }
}
