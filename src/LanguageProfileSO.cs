/*
 * A language profile asset that holds an XML strings file, the column to read from it and a list
 * of fonts. BuildAndVerifyContent must run before stringsDict or fontsDict is used, because both
 * start null. It parses every item element through LocalizedString.Build and files the strings and
 * fonts under case-insensitive ids, logging any duplicates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace NordeNex
{
    [CreateAssetMenu(menuName = "Fantom Feast/Language Profile")]
    public class LanguageProfileSO : ScriptableObject
    {
        public TextAsset stringsFile;
        public string columnName;
        public LocalizedFont[] fonts;

        // built at runtime
        public string languageNameEnglish = string.Empty;
        public string languageNameNative = string.Empty;
        public IDictionary<string, LocalizedString> stringsDict;
        public IDictionary<string, LocalizedFont> fontsDict;

        public void BuildAndVerifyContent()
        {
            // build strings dictionary
            stringsDict = new Dictionary<string, LocalizedString>(System.StringComparer.OrdinalIgnoreCase);
            // Items with no stringId get a null id; they can't be looked up, so they are left out.
            IList<LocalizedString> strings = ParseStrings();
            foreach (LocalizedString str in strings)
            {
                if (str.stringId == null)
                {
                    continue;
                }
                // A duplicate id is logged and then overwritten, so the last item with that id
                // wins. Ids that differ only in case, such as "Score" and "score", count as
                // duplicates.
                if (stringsDict.ContainsKey(str.stringId))
                {
                    Debug.LogError("LanguageProfile \"{0}\" has multiple strings with the same id: \"{1}\"", this.name, str.stringId);
                }
                stringsDict[str.stringId] = str;
            }

            // build fonts dictionary
            fontsDict = new Dictionary<string, LocalizedFont>(System.StringComparer.OrdinalIgnoreCase);
            // fonts must be assigned. A font with a null fontId makes ContainsKey throw.
            foreach (LocalizedFont font in fonts)
            {
                if (fontsDict.ContainsKey(font.fontId))
                {
                    Debug.LogError("LanguageProfile \"{0}\" has multiple fonts with the same id: \"{1}\"", this.name, font.fontId);
                }
                fontsDict[font.fontId] = font;
            }
        }

        private IList<LocalizedString> ParseStrings()
        {
            List<LocalizedString> stringsList = new List<LocalizedString>();

            // XDocument.Parse throws on malformed XML. That stops BuildAndVerifyContent with
            // stringsDict empty and fontsDict not yet built.
            XDocument document = XDocument.Parse(stringsFile.text);
            // Descendants finds item elements at any depth, in document order.
            IEnumerable<XElement> elements = document.Descendants(XName.Get("item"));

            foreach (XElement element in elements)
            {
                LocalizedString str = LocalizedString.Build(element, columnName);
                stringsList.Add(str);
            }

            return stringsList;
        }
    }

    [System.Serializable]
    public class LocalizedString
    {
        public string stringId;
        public string text;
        public string context;

        public static LocalizedString Build(XElement element, string columnName)
        {
            LocalizedString localizedString = new LocalizedString();

            // SingleOrDefault gives null when a tag is missing and throws when an item has more
            // than one. Descendants also matches nested tags. With columnName "fr", the item's fr
            // element becomes the text.
            XElement stringIdElem = element.Descendants(XName.Get("stringId")).SingleOrDefault();
            XElement contextElem = element.Descendants(XName.Get("context")).SingleOrDefault();
            XElement columnElem = element.Descendants(XName.Get(columnName)).SingleOrDefault();

            // Missing or empty values leave the field null rather than empty, which is what lets
            // BuildAndVerifyContent skip items with no id.
            if (stringIdElem != null && !string.IsNullOrEmpty(stringIdElem.Value))
            {
                localizedString.stringId = stringIdElem.Value;
            }
            if (columnElem != null && !string.IsNullOrEmpty(columnElem.Value))
            {
                localizedString.text = columnElem.Value;
            }
            if (contextElem != null && !string.IsNullOrEmpty(contextElem.Value))
            {
                localizedString.context = contextElem.Value;
            }

            return localizedString;
        }
    }

    [System.Serializable]
    public class LocalizedFont
    {
        public string fontId;
        public Font font;
        public string context;
    }
}
