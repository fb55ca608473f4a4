using System.Collections.Generic;
using UnityEngine;

/* The game's audio front: events are started and stopped by name (on an emitter object or 2D),
 * sound banks are loaded and unloaded by name. There is no sound device: nothing is heard,
 * but which banks are loaded, which events are playing and their parameter values are kept.
 * SOVAudioController derives from it and adds the settings.
 */
public class AudioController : MonoBehaviour
{
    public static AudioController instance { get; private set; }

    public static bool m_pauseAudioSystem = false;      // a paused audio system starts no event
    public static bool m_loadingScreenActive = false;   // nor does one behind the loading screen

    private class EventInstance
    {
        public string m_eventName;
        public GameObject m_emitter;                    // null for 2D events (UI, ambience)
        public float m_parameter = 0.0f;

        public EventInstance(string eventName, GameObject emitter)
        {
            m_eventName = eventName;
            m_emitter = emitter;
        }
    }

    private static List<EventInstance> m_playingEvents = new List<EventInstance>();
    private static HashSet<string> m_loadedAssets = new HashSet<string>();

    void Awake()
    {
        // A later controller destroys its own GameObject, so the first one stays the instance
        // across scene loads.
        if (instance != null && instance != this)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this);
    }

    void Update()
    {
        UpdateSettings();
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    #region Settings

    /// <summary>
    /// Unity's == reports a destroyed object as null while the reference is still set. This drops
    /// events whose emitter was destroyed and keeps 2D events, whose emitter really is null.
    /// </summary>
    protected virtual void UpdateSettings()
    {
        // Events whose emitter has been destroyed have stopped with it
        m_playingEvents.RemoveAll(e => e.m_emitter == null && !object.ReferenceEquals(e.m_emitter, null));
    }

    public virtual void ApplySettingsChange()
    {
    }

    #endregion

    #region Logging

    public static void Log(string message)
    {
        DebugOut.Log(message);
    }

    public static void LogDialogue(string message)
    {
        DebugOut.Log(message);
    }

    public static void Warn(string message)
    {
        DebugOut.LogWarning(message);
    }

    public static void Error(string message)
    {
        DebugOut.LogError(message);
    }

    #endregion

    #region Events

    public static void PlayEvent(string eventName)
    {
        PlayEvent(eventName, null);
    }

    public static void PlayEvent(string eventName, GameObject emitter)
    {
        // Ignored plays are dropped, not kept for later.
        if (string.IsNullOrEmpty(eventName) || m_pauseAudioSystem || m_loadingScreenActive)
        {
            return;
        }

        // Playing an event again on the same emitter restarts it
        if (FindEvent(eventName, emitter) == null)
        {
            // One entry per event name and emitter. A repeat play leaves the existing entry and
            // its parameter unchanged.
            m_playingEvents.Add(new EventInstance(eventName, emitter));
        }
    }

    public static void StopEvent(string eventName)
    {
        StopEvent(eventName, null);
    }

    public static void StopEvent(string eventName, GameObject emitter)
    {
        // Emitters match by reference, so StopEvent(name) stops only the 2D instance; StopAllEvent
        // stops the event on every emitter.
        m_playingEvents.RemoveAll(e => e.m_eventName == eventName && object.ReferenceEquals(e.m_emitter, emitter));
    }

    public static void StopAllEvent(string eventName)
    {
        m_playingEvents.RemoveAll(e => e.m_eventName == eventName);
    }

    public static void SetFloatParameter(string eventName, float value, GameObject emitter)
    {
        EventInstance playing = FindEvent(eventName, emitter);
        if (playing != null)
        {
            playing.m_parameter = value;
        }
    }

    public static bool IsEventPlaying(string eventName)
    {
        return m_playingEvents.Exists(e => e.m_eventName == eventName);
    }

    private static EventInstance FindEvent(string eventName, GameObject emitter)
    {
        return m_playingEvents.Find(e => e.m_eventName == eventName && object.ReferenceEquals(e.m_emitter, emitter));
    }

    #endregion

    #region Banks

    public static void LoadAsset(string bankName)
    {
        // There is no reference count: a bank loaded twice is removed by a single unload.
        if (m_loadedAssets.Add(bankName))
        {
            Log("[AUDIO] Loaded bank " + bankName);
        }
    }

    public static void UnLoadAsset(string bankName)
    {
        if (m_loadedAssets.Remove(bankName))
        {
            Log("[AUDIO] Unloaded bank " + bankName);
        }
    }

    #endregion
}
