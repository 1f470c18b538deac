/*
 * Looks up a resource by key through the application's resource chain and returns its text.
 */
using System.Windows;

namespace LanguageModule
{
    public class StringResource
    {
        /// <summary>
        /// 언어팩에서 입력된 문자열에 대한 검색결과 값을 반환.
        /// </summary>
        /// <param name="findString">검색어</param>
        /// <returns>리소스 문자열</returns>
        public static string Find(string findString)
        {
            // FindResource throws ResourceReferenceKeyNotFoundException when no dictionary defines
            // the key, so a missing key raises instead of returning null.
            object message = Application.Current.FindResource(findString);

            return message.ToString();
        }

        public StringResource() { }
    }
}
