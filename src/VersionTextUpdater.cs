/*
 * Fills this object's Text with the localized version template, formatted with the client version
 * taken from Config.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NordeNex  {
  public class VersionTextUpdater : MonoBehaviour {
    // Use this for initialization
    void Start() {
      var text = GetComponent<Text>();
      string newString = LocalizationManager.Instance.GetString(LocalizationIds.versionStringId);
      text.text = string.Format(newString, Config.game.clientVersion);
    }
  }
}
