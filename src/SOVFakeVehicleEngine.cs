/*
 * Simulates a vehicle engine by driving a float parameter on one audio event from per-gear pitch
 * curves. While the unit is moving, Update walks the current gear's curve over time; when the
 * curve's last key time is reached, it fires a backfire event and moves to the next curve. In any
 * other state it resets to first gear and eases the pitch back down to idle. Awake must run before
 * Start and Update, since it builds the curve list and reads gear lengths.
 */
using UnityEngine;


using System.Collections.Generic;

public class SOVFakeVehicleEngine : MonoBehaviour
{
    #region Fields

    public string m_eventName;
    public string m_revEventName;
    public string m_backfireEvevntName;

    /// <summary>
    /// Current pitch, sent as the event's float parameter.
    /// </summary>
    public float m_pitchOut;

    /// <summary>
    /// One-based gear shown in the inspector, kept equal to m_currentGear + 1.
    /// </summary>
    public int m_gear;
    private int m_currentGear;
    /// <summary>
    /// Time of the current curve's last key, used as the length of the gear.
    /// </summary>
    public float m_currentGearLength;
    /// <summary>
    /// Amount the pitch drops each frame while the unit is not moving; it is not scaled by frame
    /// time.
    /// </summary>
    public float m_gearChangeRate = 0.05f;

    public AnimationCurve m_1stGearPitchCurve;
    public AnimationCurve m_2ndGearPitchCurve;
    public AnimationCurve m_3rdGearPitchCurve;

    private List<AnimationCurve> m_gearPitchCurves = new List<AnimationCurve>();
    private AnimationCurve m_currentPitchCurve;

    private Keyframe m_lastPitchKeyFrame;
    
    private float timer;
    private float gearChangeTimer;

    private bool revTriggered;
    private float m_idlePitch;

    public Unit m_unit;

    #endregion Fields

    #region Methods

    void Awake ()
    {
        // Each curve needs at least one key, because the last key is read here and at every gear
        // change.
        this.m_gearPitchCurves.Capacity = 3;
        this.m_gearPitchCurves.Insert(0, this.m_1stGearPitchCurve);
        this.m_gearPitchCurves.Insert(1, this.m_2ndGearPitchCurve);
        this.m_gearPitchCurves.Insert(2, this.m_3rdGearPitchCurve);

        this.m_currentGear = 0;
        this.m_gear = 1;

        this.m_currentPitchCurve = this.m_gearPitchCurves[this.m_currentGear];
        this.m_lastPitchKeyFrame = this.m_currentPitchCurve.keys[this.m_currentPitchCurve.keys.Length - 1];
        this.m_currentGearLength = this.m_lastPitchKeyFrame.time;
        // Overrides any unit set in the inspector; Update needs this to be non-null.
        this.m_unit = GetComponent<Unit>();
    }

    void Start ()
    {
        // Idle pitch is the first-gear curve's value at its first key.
        m_idlePitch = m_currentPitchCurve.Evaluate(m_currentPitchCurve.keys[0].time);
        m_pitchOut = m_idlePitch;
        AudioController.PlayEvent(m_eventName, gameObject);
        AudioController.SetFloatParameter(m_eventName, m_pitchOut, gameObject);
    }

    void TriggerBackfire ()
    {
        AudioController.PlayEvent(m_backfireEvevntName, gameObject);
    }

    void TriggerRev ()
    {
        AudioController.PlayEvent(m_revEventName, gameObject);
    }

    void Update ()
    {
        if (this.m_unit.currentState == Unit.UnitState.STATE_PATROL_LOCOMOTION)
        {
            if (!this.revTriggered)
            {
                this.revTriggered = true;
            }

            // Gears advance only while the index is below 2, so after shifting onto the third
            // curve this block stops running and m_pitchOut holds its last value until the unit
            // leaves locomotion; a full run from rest fires two backfires.
            if (this.m_currentGear < this.m_gearPitchCurves.Capacity - 1)
            {
                if (this.timer < this.m_currentGearLength)
                {
                    this.m_pitchOut = this.m_currentPitchCurve.Evaluate(this.timer);
                    this.timer += Time.deltaTime;
                }
                else
                {
                    this.TriggerBackfire();
                    this.m_currentGear++;
                    this.m_gear++;

                    this.m_currentPitchCurve = this.m_gearPitchCurves[this.m_currentGear];
                    this.m_lastPitchKeyFrame = this.m_currentPitchCurve.keys[this.m_currentPitchCurve.keys.Length - 1];
                    this.m_currentGearLength = this.m_lastPitchKeyFrame.time;
                    this.timer = 0.0f;
                }
            }

            AudioController.SetFloatParameter(m_eventName, this.m_pitchOut, this.transform.gameObject);
        }
        else
        {
            // Reset on every frame outside locomotion, so the next move starts in first gear from
            // time zero.
            this.timer = 0.0f;
            this.m_currentGear = 0;
            this.m_gear = 1;

            this.m_currentPitchCurve = this.m_gearPitchCurves[this.m_currentGear];
            this.m_idlePitch = this.m_currentPitchCurve.Evaluate(this.m_currentPitchCurve.keys[0].time);
            this.m_lastPitchKeyFrame = this.m_currentPitchCurve.keys[this.m_currentPitchCurve.keys.Length - 1];
            this.m_currentGearLength = this.m_lastPitchKeyFrame.time;

            // Example: with pitch 1.02, idle 1.0 and rate 0.05, one frame drops the pitch to 0.97
            // and the next snaps it to 1.0.
            if (this.m_pitchOut > this.m_idlePitch)
            {
                this.m_pitchOut -= this.m_gearChangeRate;
            }
            else
            {
                this.m_pitchOut = this.m_idlePitch;
            }

            AudioController.SetFloatParameter(m_eventName, this.m_pitchOut, this.transform.gameObject);
        }
    }

    #endregion Methods
}
