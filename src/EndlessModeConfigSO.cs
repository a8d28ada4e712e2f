/*
 * Asset listing the endless-mode tiers. Each tier offers a set of level configs and a round count.
 */
using System;
using UnityEngine;

namespace NordeNex {
	[CreateAssetMenu (menuName = "Fantom Feast/Endless Mode Config")]
	public class EndlessModeConfigSO : ScriptableObject {
		public EndlessModeTier[] tiers;
	}

	[Serializable]
	public class EndlessModeTier {
		public LevelConfigSO[] levelOptions;

		/// <summary>
		/// Not saved with the asset, so it holds only what runtime code puts in it.
		/// </summary>
		[NonSerialized]
		public LevelConfigSO[] levelOptionsCopy;

		public int numRounds = 1;
	}
}
