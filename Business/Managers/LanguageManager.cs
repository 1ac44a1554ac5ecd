using System.Collections.Generic;
using System.Globalization;
using System;

namespace Business.Managers
{
    /// <summary>
    /// Provides methods to access functionality related to languages
    /// </summary>
    public static class LanguageManager
    {
        /// <summary>
        /// Returns all languages
        /// </summary>
        /// <returns></returns>
        public static List<CultureInfo> GetAllLanguages()
        {
            List<CultureInfo> languages = new List<CultureInfo>();
            foreach (Enums.LanguagesEnum lang in Enum.GetValues(typeof(Enums.LanguagesEnum)))
            {
                languages.Add(CultureInfo.GetCultureInfo((int)lang));
            }

            return languages;
        }

        /// <summary>
        /// Gets the culture info and translate for all languages
        /// </summary>
        public static Dictionary<string, string> LoadLanguages()
        {
            Dictionary<string, string> list = new Dictionary<string, string>();
            foreach (var cultureInfo in GetAllLanguages())
            {
                list.Add(cultureInfo.Name, cultureInfo.NativeName);
            }
            return list;
        }
    }
}
