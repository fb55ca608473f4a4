/*
 * Counts frames over windows of at least half a second of real time and draws the last rate with
 * OnGUI. Instance creates a persistent object on first use and disables it, so nothing shows until
 * SetEnabled(true).
 */
using UnityEngine;

/// <summary>
/// Frames per second counter, switched on and off from the debug menu.
/// </summary>
public class FPSHelper : MonoBehaviour
{
    private const float UPDATE_INTERVAL = 0.5f;

    private static FPSHelper m_instance;

    private float m_fps;
    private int m_frames;
    private float m_intervalStart;
    private GUIStyle m_style;

    public static FPSHelper Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject go = new GameObject("FPSHelper");
                DontDestroyOnLoad(go);
                m_instance = go.AddComponent<FPSHelper>();
                // Awake has already run inside AddComponent and set m_instance; disabling stops
                // Update and OnGUI.
                m_instance.enabled = false;
            }
            return m_instance;
        }
    }

    private void Awake()
    {
        m_instance = this;
        m_style = new GUIStyle();
    }

    private void OnEnable()
    {
        m_frames = 0;
        // Restarting the window here keeps time spent disabled out of the first reading.
        m_intervalStart = Time.realtimeSinceStartup;
    }

    private void Update()
    {
        m_frames++;
        float elapsed = Time.realtimeSinceStartup - m_intervalStart;
        if (elapsed >= UPDATE_INTERVAL)
        {
            // Example: 31 frames over 0.52 s gives 59.6. realtimeSinceStartup ignores
            // Time.timeScale.
            m_fps = m_frames / elapsed;
            m_frames = 0;
            m_intervalStart = Time.realtimeSinceStartup;
        }
    }

    private void OnGUI()
    {
        GUILayout.Label("FPS: " + m_fps.ToString("0.0"), m_style);
    }

    public void SetEnabled(bool bEnabled)
    {
        enabled = bEnabled;
    }
}
