/*
 * Holds one shared CultureInfo and raises PropertyChanged whenever it is replaced, so bindings to
 * Instance refresh.
 */
using System;
using System.Globalization;
using System.ComponentModel;

namespace LanguageModule
{
    public class TranslationSource : INotifyPropertyChanged
    {
        private static readonly TranslationSource instance = new TranslationSource();
        public static TranslationSource Instance
        {
            get { return instance; }
        }

        private CultureInfo currentCulture = null;

        public CultureInfo CurrentCulture
        {
            get { return this.currentCulture; }
            set
            {
                // CultureInfo does not overload !=, so this compares references, and a new object
                // with the same name still counts as a change.
                if (this.currentCulture != value)
                {
                    this.currentCulture = value;
                    PropertyChangedEventHandler handler = this.PropertyChanged;
                    if (handler != null)
                    {
                        // An empty property name tells WPF that every property changed, so all
                        // bindings to this object read their values again.
                        handler(this, new PropertyChangedEventArgs(String.Empty));
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static void SetLanguage(string locale)
        {
            // Null or empty falls back to en-US, so SetLanguage(null) and SetLanguage("") both
            // select English; a new CultureInfo is created on every call, so listeners are
            // notified every time.
            if (String.IsNullOrEmpty(locale))
            {
                locale = "en-US";
            }
            instance.CurrentCulture = new System.Globalization.CultureInfo(locale);
        }
    }
}
