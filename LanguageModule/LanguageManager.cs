/*
 * Switches the application's language through one shared LanguageManager, whose methods each map a
 * LanguageType to a culture code, a string-resource XAML file, or both. SetLanguage is the fullest
 * path: it sets the calling thread's cultures, swaps a merged resource dictionary and updates the
 * Language of each window passed in. ChangeLanguage5 only appends a dictionary, ChangeLanguage
 * only sets thread cultures, and SwitchLanguage replaces the Loc- string dictionary, then also sets
 * the default cultures for new threads and the main window's Language. Every mapping sends ko_KR to
 * Korean and any other value, None included, to English.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Markup;

namespace LanguageModule
{
    public class LanguageManager
    {
        /// <summary>
        /// 현재 언어타입
        /// </summary>
        private static LanguageType _currentLanguageType;

        /// <summary>
        /// 핸들
        /// </summary>
        public static LanguageManager Handle
        {
            get
            {
                return _handle;
            }
        }

        /// <summary>
        /// 핸들 정적 맴버 변수
        /// </summary>
        private static readonly LanguageManager _handle = new LanguageManager();


        // Reset all loaded language resources and cause all active localized values to reload themself
        // using the specified CultureInfo.
        public void SetLanguage(WindowCollection windows,
            ResourceDictionary resources, LanguageType languageType)
        {
            string cultureName;
            string resourcePath;
            // Resolves both strings at once; for example, ko_KR gives ko-KR and the Korean pack
            // URI, while en_US or None give en-us and the English one.
            GetCultureName(languageType, out cultureName, out resourcePath);

            CultureInfo culture = new CultureInfo(cultureName);

            // Both cultures are set on the calling thread only: CurrentCulture drives number and
            // date formatting, and CurrentUICulture drives resource lookup.
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;

            ResourceDictionary newResource = new ResourceDictionary();
            // The pack URI is absolute, so no UriKind is needed; setting Source loads the XAML at
            // once, so a missing file throws here before any existing dictionary is removed.
            newResource.Source = new Uri(resourcePath);

            // Only the first merged dictionary that defines the ResourceDictionaryName key is
            // removed; if none defines it, nothing is removed and the new one is simply inserted.
            var toRemove = resources.MergedDictionaries.FirstOrDefault(d => d.Contains("ResourceDictionaryName"));
            if (toRemove != null)
            {
                resources.MergedDictionaries.Remove(toRemove);
            }

            // Index 0 places the new strings first; WPF searches merged dictionaries from last to
            // first, so a later dictionary that defines the same keys takes precedence.
            resources.MergedDictionaries.Insert(0, newResource);

            // Only windows in the supplied collection are updated; any other window keeps its old
            // Language.
            foreach (Window window in windows)
            {
                // Language sets the culture WPF uses when formatting bound values under the
                // window, such as ko-KR for dates.
                window.Language = XmlLanguage.GetLanguage(culture.IetfLanguageTag);
                window.InvalidateVisual();
                // Asks WPF to recompute the window's DataContext value after the language change.
                window.InvalidateProperty(Window.DataContextProperty);
            }
        }

        /// <summary>
        /// 언어팩의 Culture 정보과 리소스 파일을 구함.
        /// </summary>
        /// <param name="languageType"></param>
        /// <param name="cultureName"></param>
        /// <param name="resourcePath"></param>
        public void GetCultureName(LanguageType languageType, out string cultureName, out string resourcePath)
        {
            // Only ko_KR is tested; every other value, None included, yields English.
            if (languageType == LanguageType.ko_KR)
            {
                cultureName = "ko-KR";
                resourcePath = @"pack://application:,,,/LanguageModule;component/StringResources.ko-KR.xaml";
            }
            else
            {
                cultureName = "en-us";
                resourcePath = @"pack://application:,,,/LanguageModule;component/StringResources.en-us.xaml";
            }
        }

        /// <summary>
        /// 언어 변경(New 6.5)
        /// </summary>
        /// <param name="changeType">언어 타입</param>
        public void ChangeLanguage5(LanguageType changeType)
        {
            ResourceDictionary langDictionary = new ResourceDictionary();

            // These component URIs are relative, unlike the absolute pack URIs in GetCultureName;
            // None and any unlisted value fall to English.
            switch (changeType)
            {
                case LanguageType.en_US:
                    langDictionary.Source = new Uri("LanguageModule;component/StringResources.en-us.xaml", UriKind.Relative);
                    break;
                case LanguageType.ko_KR:
                    langDictionary.Source = new Uri("LanguageModule;component/StringResources.ko-KR.xaml", UriKind.Relative);
                    break;
                default:
                    langDictionary.Source = new Uri("LanguageModule;component/StringResources.en-us.xaml", UriKind.Relative);
                    break;
            }

            // Add appends without removing earlier language dictionaries, so each call lengthens
            // the list, and the most recently added one wins for shared keys.
            Application.Current.Resources.MergedDictionaries.Add(langDictionary);
            _currentLanguageType = changeType;
        }

        /// <summary>
        /// Changes only the calling thread's cultures; no dictionary or window is touched.
        /// </summary>
        public void ChangeLanguage(LanguageType changeType)
        {
            String cultureCode = "en-us";
            switch (changeType)
            {
                case LanguageType.en_US:
                    cultureCode = "en-us";
                    break;
                case LanguageType.ko_KR:
                    cultureCode = "ko-KR";
                    break;
                default:
                    cultureCode = "en-us";
                    break;
            }

            // new CultureInfo throws CultureNotFoundException for unknown names; both codes used
            // here are fixed literals.
            CultureInfo cultureInfo = new CultureInfo(cultureCode);

            System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;               //현재스레드 Resource
            System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
        }

        /// <summary>
        /// 언어 스위칭
        /// </summary>
        /// <param name="changeType">다국어 타입</param>
        public void SwitchLanguage(LanguageType changeType)
        {
            SetLanguageResourceDictionary(GetLocXAMLFilePath(changeType));

            String cultureCode = "en-us";

            // String.Equals is ordinal and case-sensitive, so the early return happens only when
            // the current culture's Name matches en-us exactly, and it runs after the dictionary
            // swap but before changeType picks the culture.
            if (CultureInfo.CurrentCulture.Name.Equals(cultureCode))
            {
                return;
            }

            switch (changeType)
            {
                case LanguageType.en_US:
                    cultureCode = "en-us";
                    break;
                case LanguageType.ko_KR:
                    cultureCode = "ko-KR";
                    break;
                default:
                    cultureCode = "en-us";
                    break;
            }

            CultureInfo cultureInfo = new CultureInfo(cultureCode);

            System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
            System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;

            // Default thread cultures apply to threads that have no explicitly set culture, so
            // threads started later also use the new language.
            CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;

            // Only the main window receives the new Language; other open windows keep theirs.
            Application.Current.MainWindow.Language = XmlLanguage.GetLanguage(cultureInfo.Name);
        }

        /// <summary>
        /// 언어 타입에 대한 XAML 파일 경로를 반환.
        /// </summary>
        /// <param name="changeType">다국어 타입</param>
        /// <returns>XAML 파일 경로</returns>
        private string GetLocXAMLFilePath(LanguageType changeType)
        {
            // Returns a relative component path, with None and unlisted values mapped to English
            // as in the other methods.
            switch (changeType)
            {
                case LanguageType.en_US:
                    return @"LanguageModule;component/StringResources.en-us.xaml";

                case LanguageType.ko_KR:
                    return @"LanguageModule;component/StringResources.ko-KR.xaml";

                default:
                    return @"LanguageModule;component/StringResources.en-us.xaml";
            }
        }

        /// <summary>
        /// 언어 변경에 대한 Resource Dictionary 가져오기.
        /// </summary>
        /// <param name="inFile">대상 XAML 파일</param>
        private void SetLanguageResourceDictionary(string inFile)
        {
            // inFile is treated as a relative URI, like the paths from GetLocXAMLFilePath, and the
            // XAML loads as soon as Source is set.
            ResourceDictionary langDictionary = new ResourceDictionary();
            langDictionary.Source = new Uri(inFile, UriKind.Relative);

            // -1 means no localization dictionary has been found yet.
            int locDictionaryFoundIndex = -1;

            for (int i = 0; i < Application.Current.Resources.MergedDictionaries.Count; i++)
            {
                ResourceDictionary dictionary = Application.Current.Resources.MergedDictionaries[i];

                if (dictionary.Contains("ResourceDictionaryName"))
                {
                    string name = dictionary["ResourceDictionaryName"].ToString();
                    // A dictionary qualifies only if the text of its ResourceDictionaryName value
                    // starts with Loc-; the loop stops at the first match.
                    if (name.StartsWith("Loc-"))
                    {
                        locDictionaryFoundIndex = i;
                        break;
                    }
                }
            }

            if (locDictionaryFoundIndex == -1)
            {
                Application.Current.Resources.MergedDictionaries.Add(langDictionary);
            }
            else
            {
                // Replacing in place keeps the found dictionary's position and therefore its
                // precedence; otherwise the new one is appended last, which gives it the highest
                // precedence.
                Application.Current.Resources.MergedDictionaries[locDictionaryFoundIndex] = langDictionary;
            }
        }
    }
}
