/*
 * Looks up a text by key in the config table and picks the column for the current language. The
 * lookup is also exposed as a string extension. A missing entry, an empty translation or an
 * unlisted language all return the key itself.
 */
using cfg.local;
using QFramework;

namespace Torvibex
{
    public class LocalizationUtility : IUtility
    {
        private TBTexts mTBTexts;

        public string TextLocalized(string key)
        {
            // The table is fetched on the first call and then cached. The language is read again
            // on every call, so switching language takes effect right away.
            if (mTBTexts == null)
            {
                mTBTexts = Game.Interface.GetModel<ConfigModel>().GetTable().TBTexts;
            }

            var curAgeType = (LanguageType)Game.Interface.GetModel<ConfigModel>().Language;
            mTBTexts.DataMap.TryGetValue(key,out Texts texts);
            if (texts != null)
            {
                switch (curAgeType)
                {
                    case LanguageType.English:
                        return !string.IsNullOrEmpty(texts.En) ? texts.En : key;
                    case LanguageType.简体:
                        return !string.IsNullOrEmpty(texts.ZhCN) ? texts.ZhCN : key;
                    case LanguageType.繁體:
                        return !string.IsNullOrEmpty(texts.ZhTW) ? texts.ZhTW : key;
                }
            }
            return key;
        }
    }

    public static class StringExtensions
    {
        public static string Localized(this string key)
        {
            return Game.Interface.GetUtility<LocalizationUtility>().TextLocalized(key);
        }
    }
}
