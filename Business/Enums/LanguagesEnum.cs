/*
 * Values are culture identifiers; LanguageManager passes each to CultureInfo.GetCultureInfo.
 */
namespace Business.Enums
{
    public enum LanguagesEnum
    {
        Deutsch = 7,
        English = 9,
    }
}
