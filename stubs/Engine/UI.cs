// Stands in for the game engine's UI parts: CanvasGroup, UnityEngine.UI Text / Image / ScrollRect and UnityEngine.Events.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    /// <summary>No layout is done: the best-fit size is the font size unless a test sets one.</summary>
    public class TextGenerator
    {
        readonly UI.Text owner;

        internal TextGenerator(UI.Text owner) { this.owner = owner; }

        /// <summary>The setter is a stand-in helper (the engine computes it from the layout).</summary>
        public int fontSizeUsedForBestFit
        {
            get { return owner.bestFitSize ?? owner.fontSize; }
            set { owner.bestFitSize = value; }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
        public Font font;
        public int fontSize = 14;
        public bool resizeTextForBestFit;

        internal int? bestFitSize;

        public TextGenerator cachedTextGenerator => new TextGenerator(this);
    }

    public class Image : MonoBehaviour
    {
        float fill = 1f;

        public Color color = Color.white;

        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        float vertical = 1f;

        public float verticalNormalizedPosition
        {
            get { return vertical; }
            set { vertical = Mathf.Clamp01(value); }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}
