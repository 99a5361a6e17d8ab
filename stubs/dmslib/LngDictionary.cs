/*
 * Stand-in for the maker's dct translation dictionary (the library can't be had). It ships no
 * language files: it translates with the resource dictionary it is given.
 */
using System.Windows;

namespace dct
{
    public class LngDictionary
    {
        ResourceDictionary dictionary;

        public LngDictionary(ResourceDictionary dictionary)
        {
            this.dictionary = dictionary;
        }

        /// <summary>
        /// The string resource of that key, or the key itself when there is none.
        /// </summary>
        public string Translate(string key)
        {
            return dictionary[key] as string ?? key;
        }

        /// <summary>
        /// With no language files, the dictionary it holds serves every language.
        /// </summary>
        public ResourceDictionary SetLanguage(string language)
        {
            return dictionary;
        }

        /// <summary>
        /// The translated text followed by exclude untranslated in brackets, e.g. "meter (m)".
        /// </summary>
        public string ExcludeTranslation(string text, string exclude)
        {
            return Translate(text) + " (" + exclude + ")";
        }
    }
}
