/*
 * Defines the language choices; the language manager treats None (0) as English.
 */
using System.Windows;
using System.Windows.Markup;

namespace LanguageModule
{
    public enum LanguageType
    {
        None = 0,
        en_US = 1,
        ko_KR = 2
    }
}
