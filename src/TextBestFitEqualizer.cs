using UnityEngine;
using UnityEngine.UI;


namespace NordeNex
{
    // This class is used to balance the font size across multiple UI Text components.
    //  Currently we enforce a single size across all text components - we don't have variable sized text
    public class TextBestFitEqualizer : MonoBehaviour
    {
        public Text[] textFields;
        private int framesPassed = 0;
        /// <summary>
        /// Waits two frames so the best-fit sizes have been computed before they are read.
        /// </summary>
        private int framesToCalculate = 2;

        // Update is called once per frame
        void Update()
        {
            // Runs on every frame after the wait, resetting all sizes to the current minimum.
            if (framesPassed == framesToCalculate)
            {
                BalanceButtonFontSize();
            }
            else if (framesPassed < framesToCalculate)
            {
                framesPassed++;
            }
        }

        private void BalanceButtonFontSize()
        {
            // We need to combine the calculations of autosizing the text components. For whatever reason, when you make 3 text fields the same size in the editor, they end up being rendered slightly different sizes in game. Tbis combines the autosized values and sets them all to the minimum value so there's no oddity with buttons being clearly different sizes
            int minAutosize = 1000;
            foreach (Text curTextObj in textFields)
            {
                if (curTextObj.cachedTextGenerator.fontSizeUsedForBestFit < minAutosize)
                {
                    minAutosize = curTextObj.cachedTextGenerator.fontSizeUsedForBestFit;
                }
            }

            // When we read the cachedTextGenerator.fontSizeUsedForBestFit value for each text object, it's supposedly dirty and needs to beupdated. Instead of fully letting it update once and then relooking at all of the values, we take the lowest (the text component that has the largest text) and set them all to the same size so they feel visually balanced.
            foreach (Text curTextObj in textFields)
            {
                // Best fit is turned off so the shared size sticks rather than being recomputed
                // per field.
                curTextObj.resizeTextForBestFit = false;
                curTextObj.fontSize = minAutosize;
            }
        }

        private void DebugPrint()
        {
            foreach (Text curTextObj in textFields)
            {
                Debug.Log("Frame: {0}, Textfield: {1}, Font size: {2}", framesPassed, curTextObj.name, curTextObj.cachedTextGenerator.fontSizeUsedForBestFit);
            }
        }
    }
}
