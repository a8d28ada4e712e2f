/*
 * A serializable binding from one button id to several alternative keys.
 */
using System;
using UnityEngine;

namespace NordeNex {
	[Serializable]
	public class InputButton {
		public string buttonId;
		public KeyCode[] keys;
	}
}
