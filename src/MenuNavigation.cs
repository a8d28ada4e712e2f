using System;
using UnityEngine;

namespace NordeNex
{
    /// <summary>
    /// A vertical list of menu options with a cursor. While on, up/down moves the selection,
    /// Confirm calls selectionCallback with the selected index and Cancel calls it with -1. When a
    /// sliderCallback is set it gets the slider axis value each frame the axis is held. Input goes
    /// through InputManager, so it works while Time.timeScale is 0 (the pause menu).
    /// </summary>
    public class MenuNavigation : MonoBehaviour
    {
        public Transform[] options;
        public MoveTo cursorMoveTo;
        public Vector3 cursorOffset;
        public string sliderAxisId = ButtonIds.HorizontalAxis;
        public Func<int, bool> selectionCallback;
        public Action<int, float> sliderCallback;

        [Header("Runtime")]
        public bool isOn;
        public int selectedIndex;

        // The frame TurnOn ran; that frame's input belongs to whatever turned the menu on
        int turnedOnFrame = -1;

        void Update()
        {
            if (!isOn)
            {
                return;
            }
            // The cursor glides in scaled time, so while time is stopped (the pause menu may be
            // turned on just before) it is kept on the selection directly.
            if (Time.timeScale == 0)
            {
                MoveCursor(true);
            }
            if (Time.frameCount == turnedOnFrame)
            {
                return;
            }

            // When the slider runs on the vertical axis (How to play), up/down scrolls instead of
            // moving the selection.
            bool verticalIsSlider = sliderCallback != null
                && string.Equals(sliderAxisId, ButtonIds.VerticalAxis, StringComparison.OrdinalIgnoreCase);
            if (!verticalIsSlider)
            {
                float vertical = InputManager.Instance.GetAxisButtonDown(ButtonIds.VerticalAxis);
                if (vertical > 0)
                {
                    Select(selectedIndex - 1);
                }
                else if (vertical < 0)
                {
                    Select(selectedIndex + 1);
                }
            }

            // A callback may turn this menu off, so no more input is read after one runs.
            if (selectionCallback != null && InputManager.Instance.GetButtonUp(ButtonIds.Confirm))
            {
                selectionCallback(selectedIndex);
                return;
            }
            if (selectionCallback != null && InputManager.Instance.GetButtonUp(ButtonIds.Cancel))
            {
                selectionCallback(-1);
                return;
            }
            if (sliderCallback != null)
            {
                float axis = InputManager.Instance.GetAxis(sliderAxisId);
                if (axis != 0)
                {
                    sliderCallback(selectedIndex, axis);
                }
            }
        }

        /// <summary>
        /// showCursor or instantReset starts the selection at the top option; otherwise it stays
        /// where it was. instantReset places the cursor at once instead of gliding it there.
        /// </summary>
        public void TurnOn(bool showCursor = true, bool instantReset = false)
        {
            isOn = true;
            turnedOnFrame = Time.frameCount;
            if (showCursor || instantReset)
            {
                selectedIndex = 0;
            }
            cursorMoveTo.gameObject.SetActive(true);
            MoveCursor(instantReset);
        }

        public void TurnOff()
        {
            isOn = false;
        }

        // Moves the selection, clamped to the list (no wrap)
        void Select(int index)
        {
            index = Mathf.Clamp(index, 0, options.Length - 1);
            if (index != selectedIndex)
            {
                selectedIndex = index;
                MoveCursor(false);
            }
        }

        void MoveCursor(bool instant)
        {
            Vector3 destination = options[selectedIndex].position + cursorOffset;
            // With time stopped a glide would not move, so the cursor is placed directly.
            if (instant || Time.timeScale == 0)
            {
                cursorMoveTo.transform.position = destination;
            }
            cursorMoveTo.SetDestination(destination);
        }
    }
}
