/*
 * Holds one world on the map: its camera position, off-screen anchors, level tiles and storage id.
 */
using UnityEngine;

namespace NordeNex  {
  public class WorldMapWorldData : MonoBehaviour {
    public Transform worldCameraPosition;
    public Transform anchorOffScreenLeft;
    public Transform anchorOffScreenRight;
    public WorldMapLevelTile[] levelTiles;

    public string worldStorageId = string.Empty;
  }
}
