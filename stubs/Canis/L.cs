// Stand-in for the maker's Canis.utils.localization, which is not served. There are no
// translation tables here, so a key's text is the key itself, formatted with the arguments.
namespace Canis.utils.localization
{
    public static class L
    {
        public static string LT(string key, params object[] args)
        {
            return string.Format(key, args);
        }
    }
}
