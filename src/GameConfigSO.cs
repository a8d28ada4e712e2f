/*
 * Asset holding one config profile: game tuning, plus test and demo sections that each carry their
 * own enable flag, read through Config.
 */
using UnityEngine;

namespace NordeNex {
    // This represents the Game Config file
	[CreateAssetMenu(menuName = "Fantom Feast/Game Config")]
	public class GameConfigSO : ScriptableObject
	{
		[Header("Game")]
		public GameConfig gameConfig;

		[Header("Test")]
		public bool enableTestConfig;
		public TestConfig testConfig;

		[Header("Demo")]
		public bool enableDemoConfig;
		public DemoConfig demoConfig;
	}
}
