/*
 * Holds one world-map level tile: its sprite, enemy, hero anchor, level config and storage id.
 */
using UnityEngine;

namespace NordeNex  {
  public class WorldMapLevelTile : MonoBehaviour {
    public SpriteRenderer levelImage;
    public GameObject enemy;
    public Transform heroAnchor;
    public LevelConfigSO levelConfig;

    /// <summary>
    /// Joined with the world's storage id as "world-level" to form the saved level id.
    /// </summary>
    public string levelStorageId = string.Empty;
  }
}
