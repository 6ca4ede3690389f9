using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using MouseCrossingUI.Dialogs;
using MessageBoxButton = MouseCrossingUI.Dialogs.MessageBoxButton;

namespace MouseCrossingUI.Utils
{
    public static class Util
    {
        private static readonly string[] LANGUAGES = { "zh-CN", "en-US" };
        private static ResourceDictionary currentDictionary;

        /// <summary>
        /// 0 = zh-CN, 1 = en-US: sets the UI culture and swaps the application's language
        /// dictionary.
        /// </summary>
        public static void SetSoftCurrentLanguage(int language)
        {
            var culture = new CultureInfo(LANGUAGES[language]);
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;

            var dictionary = LoadDictionary(culture.Name);
            var merged = Application.Current.Resources.MergedDictionaries;
            if (currentDictionary != null)
            {
                merged.Remove(currentDictionary);
            }
            merged.Add(dictionary);
            currentDictionary = dictionary;
        }

        /// <summary>
        /// Before a language is set (a startup error), the dictionary of the system's UI culture.
        /// </summary>
        public static ResourceDictionary GetCurrentResourceDictionary()
        {
            return currentDictionary ?? (currentDictionary =
                LoadDictionary(Thread.CurrentThread.CurrentUICulture.Name == LANGUAGES[1] ? LANGUAGES[1] : LANGUAGES[0]));
        }

        private static ResourceDictionary LoadDictionary(string cultureName)
        {
            return new ResourceDictionary
            {
                Source = new Uri($"pack://application:,,,/MouseCrossingUI;component/Lang/{cultureName}.xaml")
            };
        }

        /// <summary>
        /// Tells the user that the device's firmware must be updated before crossing can be used.
        /// </summary>
        public static void IsCanCrossShowDialog(bool isMouse, bool isKeyboard = false)
        {
            string device = GetCurrentResourceDictionary()[isKeyboard ? "choosedevice_page_keyboard_device" : "dialog_device_mouse"].ToString();
            new MyMessageBox().ShowDialog(device, MessageBoxContextType.DIALOG_CONTENT_NEED_UPGRADE, MessageBoxButton.OK);
        }
    }
}
