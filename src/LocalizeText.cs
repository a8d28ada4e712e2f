/*
 * On Start, replaces the text and font of a UI Text on the same object with what
 * LocalizationManager returns for the set ids. An empty id leaves that property alone, and nothing
 * changes if there is no Text component.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NordeNex
{
    public class LocalizeText : MonoBehaviour
    {
        public string stringId;
        public string fontId;

        private void Start()
        {
            Text myText = GetComponent<Text>();
            if (myText != null)
            {
                if (!string.IsNullOrEmpty(stringId))
                {
                    string localizedString = LocalizationManager.Instance.GetString(stringId);
                    myText.text = localizedString;
                }
                if (!string.IsNullOrEmpty(fontId))
                {
                    Font localizedFont = LocalizationManager.Instance.GetFont(fontId);
                    myText.font = localizedFont;
                }
            }
        }
    }
}
