// Replacement for the LocalizationManager library, compiled into the plugin: the texts of a key
// per language, added to the game's Localization when a language is set up.
using System.Collections.Generic;
using HarmonyLib;

namespace LocalizationManager
{
    public class LocalizeKey
    {
        private static readonly List<LocalizeKey> keys = new();

        public readonly string Key;
        private readonly Dictionary<string, string> texts = new();

        public LocalizeKey(string key)
        {
            Key = key;
            keys.Add(this);
        }

        public LocalizeKey English(string text) => Add("English", text);
        public LocalizeKey German(string text) => Add("German", text);
        public LocalizeKey French(string text) => Add("French", text);
        public LocalizeKey Russian(string text) => Add("Russian", text);
        public LocalizeKey Portuguese_Brazilian(string text) => Add("Portuguese_Brazilian", text);

        private LocalizeKey Add(string language, string text)
        {
            texts[language] = text;
            return this;
        }

        // Each key's text in the language set up, English where it has none.
        [HarmonyPatch(typeof(Localization), nameof(Localization.SetupLanguage))]
        private static class AddWords
        {
            private static void Postfix(Localization __instance, string language)
            {
                foreach (LocalizeKey key in keys)
                {
                    if (key.texts.TryGetValue(language, out string text) || key.texts.TryGetValue("English", out text))
                    {
                        __instance.AddWord(key.Key.TrimStart('$'), text);
                    }
                }
            }
        }
    }
}
