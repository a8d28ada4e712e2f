/*
 * Runs random weather on a timer while a level is being played. TurnOn builds the list of weather
 * events the current level enables and starts a coroutine that waits a random time, starts a
 * random event, waits its returned duration, then stops it. TurnOff stops the loop and cuts short
 * any event still running. GetNextWeatherEvent avoids repeating the previous pick when more than
 * one event is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace NordeNex {
  public class WeatherManager : MonoBehaviour {
    public static WeatherManager Instance;

    public bool enableLogging = false;

    [Header("Runtime")]
    public bool isOn = false;

    /// <summary>
    /// The three event components are fetched in Start, so TurnOn needs to run after Start.
    /// </summary>
    WindWeatherEvent windEvent;
    RainWeatherEvent rainEvent;
    BlizzardWeatherEvent blizzardEvent;
    /// <summary>
    /// Not null only while an event is running, which tells TurnOff whether there is anything to
    /// stop.
    /// </summary>
    WeatherEvent curWeatherEvent = null;

    /// <summary>
    /// Kept so TurnOff can stop this exact coroutine instance.
    /// </summary>
    IEnumerator runningCoroutine;

    public bool avoidDuplicateEffects = true;

    IList<WeatherEvent> curWeatherEventList = new List<WeatherEvent>();
    /// <summary>
    /// -1 marks that nothing has been picked yet, so the first pick is never treated as a repeat.
    /// </summary>
    int previousWeatherEventIndex = -1;

    /// <summary>
    /// Null when there is no game manager or current game; CalculateEnabledWeatherEvents and the
    /// coroutine read fields from it.
    /// </summary>
    LevelConfigSO levelConfig { 
      get {
        if (GhostGameManager.Instance == null || GhostGameManager.Instance.curGame == null) {
          return null;
        }
        return GhostGameManager.Instance.curGame.levelConfig;
      }
    }

    void Awake() {
      Instance = this;
    }

    // Use this for initialization
    void Start() {
      windEvent = gameObject.GetSafeComponent<WindWeatherEvent>();
      rainEvent = gameObject.GetSafeComponent<RainWeatherEvent>();
      blizzardEvent = gameObject.GetSafeComponent<BlizzardWeatherEvent>();
    }

    public void TurnOn() {
      Debug.Log(enableLogging, "WeatherManager: TurnOn");
      isOn = true;
      CalculateEnabledWeatherEvents();
      runningCoroutine = RunningCoroutine();
      StartCoroutine(runningCoroutine);
    }

    void CalculateEnabledWeatherEvents() {
      // Rebuilt on each TurnOn, always in the order wind, rain, blizzard, and the stored previous
      // index refers to that order.
      curWeatherEventList.Clear();

      if (levelConfig.windEnabled) {
        curWeatherEventList.Add(windEvent);
      }
      if (levelConfig.rainEnabled) {
        curWeatherEventList.Add(rainEvent);
      }
      if (levelConfig.blizzardEnabled) {
        curWeatherEventList.Add(blizzardEvent);
      }
    }

    public void TurnOff() {
      Debug.Log(enableLogging, "WeatherManager: TurnOff");
      isOn = false;
      if (runningCoroutine != null) {
        StopCoroutine(runningCoroutine);
        runningCoroutine = null;
      }

      if (curWeatherEvent != null) {
        // Passes true here, while the coroutine's normal finish passes false.
        curWeatherEvent.StopEvent(true);
      }
    }

    IEnumerator RunningCoroutine() {
      // With no enabled events the coroutine ends at once, so the level gets no weather.
      if (curWeatherEventList.Count == 0) {
        yield break;
      }
      while(true) {
        // The wait is drawn from the level's weatherEventFrequency through VectorHelper.Random.
        float waitTime = VectorHelper.Random(levelConfig.weatherEventFrequency);
        Debug.Log(enableLogging,"WeatherManager: Waiting {0} seconds to trigger", waitTime);
        yield return new WaitForSeconds(waitTime);

        // Checked after the wait because isOn may have been cleared in the meantime.
        if (isOn) {
          curWeatherEvent = GetNextWeatherEvent();

          // StartEvent returns how long the event lasts, and the coroutine waits that long before
          // stopping it.
          float duration = curWeatherEvent.StartEvent();
          Telemetry.LogEvent(TelemetryCategory.Gameplay, "WeatherEvent: Starting {0} for {1} seconds",
            curWeatherEvent.GetEventName(), duration);
          yield return new WaitForSeconds(duration);

          curWeatherEvent.StopEvent(false);
          Telemetry.LogEvent(TelemetryCategory.Gameplay, "WeatherEvent: Finished {0}",
            curWeatherEvent.GetEventName(), duration);
          curWeatherEvent = null;
        }
      }
    }

    WeatherEvent GetNextWeatherEvent() {
      // The integer Range excludes its upper bound, giving an index from 0 to Count-1.
      int index = UnityEngine.Random.Range(0, curWeatherEventList.Count);

      if (avoidDuplicateEffects && 
          curWeatherEventList.Count > 1 && 
          index == previousWeatherEventIndex){
        // This is to prevent choosing the same effect twice in row.
        // It still might happen if there are only 2-3 effects configured,
        // but provides a notable chance of introducing more random variety.
        // Wrap index circularly
        index = (index + 1) % curWeatherEventList.Count;
        Debug.Log(enableLogging, "Avoiding duplicate weather event.");
      }
      // Example with three events: previous pick 2 and a roll of 2 gives (2+1)%3 = 0.
      previousWeatherEventIndex = index;
      return curWeatherEventList[index];
    }
  }
}
