/*
 * Maps language codes to LanguageProfileSO assets and looks up strings and fonts in the profile
 * for the current code. Awake builds a case-insensitive dictionary from code to profile out of the
 * languages array. Each lookup then resolves the current code, falling back to the first
 * configured profile when the code has no entry.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NordeNex
{
    public class LocalizationManager : MonoBehaviour
    {
        public static LocalizationManager Instance;

        public LanguageProfileConfig[] languages;

        IDictionary<string, LanguageProfileSO> languageDictionary;

        void Awake()
        {
            Instance = this;
            BuildLanguageDictionary();
        }

        LanguageProfileSO GetCurrentProfile()
        {
            var code = GetCurrentLanguageCode();

            if (languageDictionary.ContainsKey(code))
            {
                return languageDictionary[code];
            }
            else
            {
                return languages[0].profile;
            }
        }

        void BuildLanguageDictionary()
        {
            // OrdinalIgnoreCase makes codes such as "EN" and "en" the same key.
            languageDictionary = new Dictionary<string, LanguageProfileSO>(System.StringComparer.OrdinalIgnoreCase);

            if (languages == null || languages.Length == 0)
            {
                Debug.LogError("Localization Manager doesn't have any languages set up");
                return;
            }

            foreach (var language in languages)
            {
                if (language.languageCodes == null || language.languageCodes.Length == 0)
                {
                    Debug.LogError("LocalizationManager: Language doesn't have any language codes associated with it");
                    continue;
                }

                if (language.profile == null)
                {
                    Debug.LogError("LocalizationManager: Language doesn't have a language profile associated with it");
                    continue;
                }

                // Each profile is built here before any code maps to it; GetString and GetFont
                // later read its stringsDict and fontsDict.
                language.profile.BuildAndVerifyContent();

                foreach (var languageCode in language.languageCodes)
                {
                    // On a duplicate code the first profile listed keeps it, and later ones are
                    // only logged.
                    if (languageDictionary.ContainsKey(languageCode))
                    {
                        Debug.LogError("LocalizationManager: Duplicate language code on LocalizationManager. \"{0}\"", languageCode);
                    }
                    else
                    {
                        languageDictionary[languageCode] = language.profile;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the forced test code when one is set and an empty string otherwise; no other
        /// source of the code is read.
        /// </summary>
        public string GetCurrentLanguageCode()
        {
            var code = string.Empty;

            if (!string.IsNullOrEmpty(Config.test.forceLanguageCode))
            {
                code = Config.test.forceLanguageCode;
            }

            return code;
        }

        /// <summary>
        /// A missing id is logged and yields an empty string, as GetFont yields null, so callers
        /// get a value rather than an exception.
        /// </summary>
        public string GetString(string stringId)
        {
            var profile = GetCurrentProfile();

            if (profile.stringsDict.ContainsKey(stringId))
            {
                return profile.stringsDict[stringId].text;
            }
            else
            {
                Debug.LogError("LanguageProfile \"{0}\" doesn't have stringId \"{1}\"", profile.name, stringId);
                return string.Empty;
            }
        }

        public Font GetFont(string fontId)
        {
            var profile = GetCurrentProfile();

            if (profile.fontsDict.ContainsKey(fontId))
            {
                return profile.fontsDict[fontId].font;
            }
            else
            {
                Debug.LogError("LanguageProfile \"{0}\" doesn't have fontId \"{1}\"", profile.name, fontId);
                return null;
            }
        }
    }

    [System.Serializable]
    public class LanguageProfileConfig
    {
        public string[] languageCodes;
        public LanguageProfileSO profile;
    }
}
