/*
 * Picks the Spanish string when the selected language is Spanish, otherwise English.
 */
namespace SkeletonPick
{
    internal static class Text
    {
        internal static string T(string en, string es) =>
            Localization.instance?.GetSelectedLanguage() == "Spanish" ? es : en;
    }
}
