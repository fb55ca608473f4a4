/*
 * Animates a widget's colour. Over leadInTime it fades from the colour the widget had when enabled
 * to colour1, then repeats a cycle from colour1 to colour2 and back every cycleTime. Disabling
 * restores the original colour.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
[ExecuteInEditMode]
public class UIColorPulse : MonoBehaviour
{
    public Color colour1;
    public Color colour2;
    public float leadInTime;
    public float cycleTime;
    /// <summary>
    /// When true, time comes from differences in realtimeSinceStartup, so the pulse keeps running
    /// while Time.timeScale is 0.
    /// </summary>
    public bool realtime = false;

    private UIWidget widget;
    private bool pulsing;
    private float timer;
    private float lastRealtime;
    private Color origColour;

    private float invLeadInTime;
    private float invCycleTime;

    float getDelta()
    {
        float dt;
        if (realtime)
        {
            float time = Time.realtimeSinceStartup;
            dt = time - lastRealtime;
            lastRealtime = time;
        }
        else
        {
            dt = Time.deltaTime;
        }
        return dt;
    }

    void Awake()
    {
        widget = GetComponent<UIWidget>();
        // The inverses are computed once here, so later changes to leadInTime or cycleTime do not
        // reach them.
        invLeadInTime = 1 / (leadInTime);
        invCycleTime = 1 / (cycleTime);
    }

    void OnEnable()
    {
        pulsing = false;
        timer = 0;
        lastRealtime = Time.realtimeSinceStartup;
        origColour = widget.color;
    }

    void OnDisable()
    {
        widget.color = origColour;
    }

    void Update()
    {
        float dt = getDelta();
        timer += dt;

        // Non-positive times stop the colour from changing, though timer keeps counting.
        if (cycleTime <= 0 || leadInTime <= 0)
        {
            return;
        }


        if (pulsing)
        {
            while (timer > cycleTime)
            {
                timer -= cycleTime;
            }
            // Example with cycleTime 2: timer 0.5 gives lerp 0.5 toward colour2, and timer 1.5
            // gives 0.5 of the way back toward colour1.
            if (timer < cycleTime * 0.5f)
            {
                widget.color = Color.Lerp(colour1, colour2, timer * invCycleTime * 2f);
            }
            else
            {
                widget.color = Color.Lerp(colour2, colour1, (timer * invCycleTime - 0.5f) * 2f);
            }
        }
        else
        {
            while (timer > leadInTime)
            {
                timer -= cycleTime;
                pulsing = true;
            }

            widget.color = Color.Lerp(origColour, colour1, timer * invLeadInTime);
        }
    }
}
