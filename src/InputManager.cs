/*
 * Answers button and axis queries through either Rewired player 0 or Unity's Input, chosen on each
 * call by useRewired. Awake builds a case-insensitive lookup from button id to binding, using the
 * inspector array. Start then creates per-direction state for the tracked axes, so
 * GetAxisButtonDown must not run before Start. Each Update, TrackAxisButtons samples every tracked
 * axis through GetAxis. It turns each sample into one-frame pulses, with a longer delay before the
 * first repeat, and GetAxisButtonDown sums these into a signed result.
 */
using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;

namespace NordeNex {
	public class InputManager:MonoBehaviour {
		/// <summary>
		/// Set in Awake; if several instances wake, the last one is kept.
		/// </summary>
		public static InputManager Instance;

		//This can be enabled to send input through Rewired, or keep disabled to use Unity's default input system
		public bool useRewired;

		public InputButton[] buttons;
		/// <summary>
		/// Built in BuildDict with a case-insensitive comparer, so lookups ignore the case of
		/// buttonId.
		/// </summary>
		IDictionary<String, InputButton> buttonsDict;

		/// <summary>
		/// Repeat state for one direction of one axis: dir is 1 or -1, and triggerValue equals dir
		/// only on frames that fire, otherwise 0.
		/// </summary>
		private class AxisButtonState {
			public string axisName;
			public float dir;

			public float triggerValue;
			/// <summary>
			/// Counts fires since the axis last left this direction, and selects the first or the
			/// repeat cooldown.
			/// </summary>
			public int numTriggersInARow;
			/// <summary>
			/// Seconds left before this direction may fire again.
			/// </summary>
			public float cooldownRemaining;

			public AxisButtonState(string axisName, float dir) {
				this.axisName = axisName;
				this.dir = dir;
			}
		}

		[Header("Axis Buttons")]
		[Tooltip("The magnitude of the value must be over this to trigger a button press")]
		public float axisButtonTriggerThreshold = 0.5f;
		[Tooltip("The button will not fire again until after this cooldown if it's the first time it fired in a row")]
		public float axisButtonFirstCooldown = 0.5f;
		[Tooltip("The button will not fire again until after the cooldown for all past the first one")]
		public float axisButtonCooldown = 0.25f;

		//key is name-pos or name-neg, eg: horizontal-pos or horizontal-neg
		IDictionary<String, AxisButtonState> axisButtonValue;

		//Which axes to treat as buttons, tracked in both the positive and negative direction for GetAxisButtonDown
		String[] axisButtonIds = new String[] {
			ButtonIds.HorizontalAxis,
			ButtonIds.VerticalAxis
		};

		Player playerRewired;

		void Awake() {
			Instance = this;
			playerRewired = ReInput.players.GetPlayer(0);
			BuildDict();
		}

		void Start() {
			SetupAxisButtonTracking();
		}

		#region Settings Stuff

		void BuildDict() {
			buttonsDict = new Dictionary<String, InputButton>(StringComparer.OrdinalIgnoreCase);
			foreach(var button in buttons) {
				// A duplicate is logged, but the later entry still replaces the earlier one.
				if(buttonsDict.ContainsKey(button.buttonId)) {
					Debug.LogError("InputManager already has multiple entries for buttonId \"{0}\"", button.buttonId);
				}
				buttonsDict[button.buttonId] = button;
			}
		}

		InputButton GetButtonConfig(String buttonId) {
			// A missing id logs an error and yields null, which both button getters turn into
			// false.
			if(buttonsDict.ContainsKey(buttonId)) {
				return buttonsDict[buttonId];
			}
			Debug.LogError("InputManager does not have a mapping for the buttonId \"{0}\"", buttonId);
			return null;
		}

		#endregion

		#region Button Getters

		public bool GetButtonDown(String buttonId) {
			// With Rewired on, the id goes straight to Rewired and the inspector key bindings are
			// ignored.
			if(useRewired) { return playerRewired.GetButtonDown(buttonId); }
			var button = GetButtonConfig(buttonId);
			if(button == null) { return false; }
			bool pressed = false;
			// Any one bound key is enough; an empty keys array never reports a press.
			foreach(var key in button.keys) {
				if(Input.GetKeyDown(key)) {
					pressed = true;
					break;
				}
			}
			return pressed;
		}
		
		public bool GetButtonUp(String buttonId) {
			if(useRewired) { return playerRewired.GetButtonUp(buttonId); }
			var button = GetButtonConfig(buttonId);
			if(button == null) { return false; }
			bool pressed = false;
			foreach(var key in button.keys) {
				if(Input.GetKeyUp(key)) {
					pressed = true;
					break;
				}
			}
			return pressed;
		}

		#endregion

		#region Axis Getters

		public float GetAxis(String axisName) {
			if(useRewired) { return playerRewired.GetAxis(axisName); }
			return Input.GetAxisRaw(axisName);
		}

		public float GetAxisButtonDown(string axisName) {
			// Only the -pos key is checked, because SetupAxisButtonTracking always adds -pos and
			// -neg together.
			if(axisButtonValue.ContainsKey(axisName + "-pos")) {
				var posAxis = axisButtonValue[axisName + "-pos"].triggerValue;
				var negAxis = axisButtonValue[axisName + "-neg"].triggerValue;
				// With the default threshold at most one side is nonzero, so holding left yields
				// -1 on firing frames and 0 between them.
				return posAxis + negAxis;
			}
			Debug.LogError("InputManager is not tracking axis button \"{0}\"", axisName);
			return 0;
		}

		void Update() {
			TrackAxisButtons();
		}

		void SetupAxisButtonTracking() {
			axisButtonValue = new Dictionary<String, AxisButtonState>(StringComparer.OrdinalIgnoreCase);
			foreach(var name in axisButtonIds) {
				axisButtonValue[name+"-pos"] = new AxisButtonState(name, 1);
				axisButtonValue[name+"-neg"] = new AxisButtonState(name, -1);
			}
		}

		void TrackAxisButtons() {
			foreach(var pair in axisButtonValue) {
				var button = pair.Value;

				// Each entry reads its own sample, so every axis is read twice per frame.
				var axisValue = GetAxis(button.axisName);
				var dir = button.dir;

				//If the button isn't pressed or if it's press in the opposite direction, clear the state
				if(dir == 1 && axisValue < axisButtonTriggerThreshold || 
					dir == -1 && axisValue > -axisButtonTriggerThreshold) {
					// Releasing or reversing ends the streak, so the next press fires at once and
					// waits the first cooldown again.
					button.triggerValue = 0;
					button.numTriggersInARow = 0;
					button.cooldownRemaining = 0;
				}

				if(dir == 1 && axisValue > axisButtonTriggerThreshold || 
					dir == -1 && axisValue < -axisButtonTriggerThreshold) {
						
					// With the defaults, holding right fires on the first frame, then gives 0 for
					// about 0.5 seconds, then fires roughly every 0.25 seconds.
					if(button.cooldownRemaining > 0) {
						//On cooldown, don't fire
						button.triggerValue = 0;
						// Unscaled time keeps the cooldown draining even when Time.timeScale is 0.
						button.cooldownRemaining = Mathf.Max(0, button.cooldownRemaining - Time.unscaledDeltaTime);
					} else {
						//Not on cooldown, fire a trigger
						button.triggerValue = dir;
						if(button.numTriggersInARow == 0) {
							button.cooldownRemaining = axisButtonFirstCooldown;
						} else {
							button.cooldownRemaining = axisButtonCooldown;
						}
						button.numTriggersInARow += 1;
					}
				}
			}
		}

		#endregion
	}
}
