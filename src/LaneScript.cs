/*
 * Models one battlefield lane as eight 4-unit sections along world x and turns clicks on it into
 * card and command activations. Awake lays out the section centres, which the section queries, the
 * progress measure and the Tower placement rule all rely on. Start creates a nested input listener
 * that stores the click position on the lane before activating the selected card or active command
 * with this lane. A timed highlight and a lazily created pulse effect give visual feedback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LaneScript: MonoBehaviour
{
    private LaneInputListener inputListener = null;

    Vector3 m_clickPosition;
    Vector3[] m_sections;
    float m_sectionSize;
    Vector3 m_origin;
    Vector3 m_end;
    float m_laneLength;

    public int ID;

    public GameObject m_laneHighlight;
    public GameObject m_laneBlockedHighlight;
    /// <summary>
    /// Lets the hover sound play once per highlight run; it is cleared only when the highlight
    /// countdown runs out in Update.
    /// </summary>
    private bool m_laneHighlightSoundHasPlayed = false;
    /// <summary>
    /// Seconds left before the highlights hide; 0 or less means no countdown is running.
    /// </summary>
    private float m_highlightTime = 0.0f;

    private AnimatedTextureExtendedUV m_lanePulse;

    public Vector3 clickPosition
    {
        get { return m_clickPosition;}
    }
    
    public float sectionSize
    {
        get { return m_sectionSize; }
    }
    
    public Vector3[] sections
    {
        get { return m_sections; }
    }
    
    public Vector3 origin
    {
        get { return m_origin; }
    }
    
    public Vector3 end
    {
        get { return m_end; }
    }
   
    public float laneLength
    {
        get { return m_laneLength; }
    }
    
    void Awake()
    {
        // Section centres sit at x = -14, -10, ..., 14 and keep the lane's own y and z, so the
        // lane spans x from -16 to 16 wherever the lane object sits on x.
        m_sections = new Vector3[8];
        float x = -14.0f;
        
        for(int i=0; i<m_sections.Length; i++)
        {
            m_sections[i] = transform.position;
            m_sections[i].x = x;
            x+=4.0f;
        }

        m_sectionSize = 4.0f;
        // The ends lie half a section beyond the outer centres: origin x = -16 and end x = 16,
        // giving laneLength 32.
        m_origin = m_sections[0] - new Vector3(m_sectionSize*0.5f, 0, 0);
        m_end = m_sections[7] + new Vector3(m_sectionSize*0.5f, 0, 0);
        m_laneLength = Vector3.Distance(m_origin, m_end);
    }
    
    void Start()
    {
        // Awake has already filled the sections by now; OnDestroy detaches this listener again.
        inputListener = new LaneInputListener(this);
        m_laneHighlight.SetActive(false);
        m_laneBlockedHighlight.SetActive(false);
    }
    
    void Update()
    {
        if (m_highlightTime > 0.0f)
        {
            m_highlightTime -= Time.deltaTime;

            // Hides both highlights and re-arms the hover sound once the countdown crosses zero.
            if (m_highlightTime <= 0.0f)
            {
                m_laneHighlight.SetActive(false);
                m_laneBlockedHighlight.SetActive(false);

                m_laneHighlightSoundHasPlayed = false;
            }
        }
    }

    void OnDestroy()
    {
        if (inputListener != null)    inputListener.Detach();
    }

    /// <summary>
    /// Routes input events to the owning lane; each handler compares data.selectedObject with the
    /// lane to tell a click on this lane from one elsewhere.
    /// </summary>
    private class LaneInputListener : InputHandlers.InputListener
    {
        private LaneScript lane;

        public LaneInputListener(LaneScript _lane)
        {
            lane = _lane;
        }

        public override void ClickHandler(System.Object sender, InputHandlers.InputData data)
        {        
            // While paused the click is ignored entirely, including the final closing of the
            // abilities interface.
            if (ControllerBattlefield.Instance.bPauseGame)
            {
                return;
            }
            
            if (data.selectedObject == lane.gameObject)
            {
                // A card deploys here only if it activates by lane and the tutorial permits it;
                // the click position is stored first so it is already set when Activate runs.
                if (ControllerBattlefield.Instance.selectedCard != null && 
                    ControllerBattlefield.Instance.selectedCard.activationMethod == Card.ActivationMethod.ACTIVATION_LANE && 
                    ControllerBattlefield.Instance.selectedCard.TutorialAllowDeployUnit(lane, true))
                {
                    lane.SetClickPosition(data.worldPos);
                    ControllerBattlefield.Instance.selectedCard.Activate<LaneScript>(lane);
                }
                
                if (ControllerBattlefield.Instance.activeCommand != null)
                {
                    // These commands use the raw click point on the lane.
                    if ((ControllerBattlefield.Instance.activeCommand.CommandID == "DA_CMD_Ravenwing") ||
                        (ControllerBattlefield.Instance.activeCommand.CommandID == "DA_CMD_Terminator") ||
                        (ControllerBattlefield.Instance.activeCommand.CommandID == "DA_CMD_Dreadnought") ||
                        (ControllerBattlefield.Instance.activeCommand.CommandID == "DA_CMD_StasisGrenade") ||
                        (ControllerBattlefield.Instance.activeCommand.CommandID == "DA_CMD_Belial") ||
                        (ControllerBattlefield.Instance.activeCommand.CommandID == "DA_CMD_Librarian") ||
                        (ControllerBattlefield.Instance.activeCommand.CommandID == "O_CMD_Ghazghkull") ||
                        (ControllerBattlefield.Instance.activeCommand.CommandID == "IG_CMD_LemanRuss") ||
                        (ControllerBattlefield.Instance.activeCommand.CommandID == "IG_CMD_StormShard") ||
                        (ControllerBattlefield.Instance.activeCommand.CommandID == "O_CMD_Zzap"))
                    {
                        lane.SetClickPosition(data.worldPos);
                        ControllerBattlefield.Instance.activeCommand.Activate<LaneScript>(lane);
                    }
                    else if (ControllerBattlefield.Instance.activeCommand.CommandID == "DA_CMD_Tower")
                    {
                        // Tower placement is limited by side: the left player may click x between
                        // -12 and 0 (sections 1 to 3), the other player x between 0 and 12
                        // (sections 4 to 6), both bounds exclusive.
                        bool right_lane_section = false;
                        if (ControllerBattlefield.Instance.activePlayer.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT)
                        {
                            if (data.worldPos.x > lane.sections[0].x + (lane.sectionSize * 0.5f) && data.worldPos.x < lane.sections[4].x - (lane.sectionSize * 0.5f))
                            {
                                right_lane_section = true;
                            }
                        }
                        else
                        {
                            if (data.worldPos.x > lane.sections[3].x + (lane.sectionSize * 0.5f) && data.worldPos.x < lane.sections[7].x - (lane.sectionSize * 0.5f))
                            {
                                right_lane_section = true;
                            }
                        }

                        // The section must hold no SpawnableObject, and the tower goes to the
                        // section centre rather than the raw click; e.g. a left-side click at x =
                        // -7 falls in section 2 and snaps to x = -6.
                        if (right_lane_section && lane.GetSectionObjects(lane.GetSection(data.worldPos)).Count == 0)
                        {
                            lane.SetClickPosition(lane.sections[lane.GetSection(data.worldPos)]);
                            ControllerBattlefield.Instance.activeCommand.Activate<LaneScript>(lane);
                        }
                        
                    }
                }
            }
            else
            {
                // A click elsewhere drops the selected card unless it hit another lane or a card
                // at the scaled screen position.
                if (ControllerBattlefield.Instance.selectedCard != null)
                {
                    if (data.selectedObject == null || data.selectedObject.GetComponent<LaneScript>() == null){

                        if (ControllerBattlefield.Instance.GetCardFromPos(data.screenPos / Game.Instance.resolutionScale) == null) 
                            ControllerBattlefield.Instance.DeselectCard();                       
                    }
                }   
                if (ControllerBattlefield.Instance.activeCommand != null)
                {
                    // Clicks on a lane or a unit never cancel the command here.
                    if (data.selectedObject == null || (data.selectedObject.GetComponent<LaneScript>() == null && data.selectedObject.GetComponent<Unit>() == null)) // don't allow the deselect selection to occur instantly when you select a lane. The above lane activates the command and the below lane deselects it since it really tests for if you clicked elsewhere
                    {
                        if(TutorialAllowCommandCancel())
                        {
                            ControllerBattlefield.Instance.DeselectActiveCommand();
                        }                    
                    }
                }
            }

            // Runs for every unpaused click, on this lane or not.
            ControllerBattlefield.Instance.CloseAbilitiesInterfaceWithoutActivating();
        }
        /// <summary>
        /// Returns false while any of the three listed tutorials is active, unless the current
        /// tutorial stages include BBS_CAPTURE_THREE_LANES; with none of them active, canceling is
        /// allowed.
        /// </summary>
        public bool TutorialAllowCommandCancel()
        {
            if(TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(
                TutorialManager.TutorialType.TT_ORK_FRAZZLE,
                TutorialManager.TutorialType.TT_IG_EMPEROR,
                TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE
                )
            )
            {
                TutorialManager.BasicBuildingStages[] buildingStages = null;
                buildingStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
                if(Radical.IndexOf( buildingStages , TutorialManager.BasicBuildingStages.BBS_CAPTURE_THREE_LANES ) != -1)
                {                
                        return true;
                }
                return false;
            }
            return true;
        }
        public override void DragHandler(System.Object sender, InputHandlers.InputData data)
        {
            if (ControllerBattlefield.Instance.bPauseGame)
            {
                return;
            }
            
            if (data.selectedObject == lane.gameObject)
            {
            }
        }

        public override void DragLayerHandler(System.Object sender, InputHandlers.InputData data)
        {
        }
    }

    public void SetClickPosition(Vector3 pos)
    {
        m_clickPosition = pos;
    }

    /// <summary>
    /// Returns true if a non-Wall unit owned by ownedBy sits in a section strictly below
    /// sectionLimit when that player is on the left side, or strictly above it otherwise; e.g. a
    /// left player with sectionLimit 3 checks sections 0 to 2 and ignores section 3 itself.
    /// </summary>
    public bool AnyUnitsOnLaneBehindSection(PlayerData ownedBy, int sectionLimit)
    {
        for (int sectionCounter=0; sectionCounter<sections.Length; sectionCounter++)
        {
            List<GameObject> units = GetSectionObjects(sectionCounter);
        
            foreach(GameObject go in units)
            {
                Unit unit = go.GetComponent<Unit>();
                
                if (unit != null && unit.unitDefinition != "Wall" && unit.player == ownedBy)
                {
                    if (unit.player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT)
                    {
                        if (sectionCounter < sectionLimit)
                            return true;
                    }
                    else
                    {
                        if (sectionCounter > sectionLimit)
                            return true;
                    }
                }
            }
        }
        
        return false;
    }

    /// <summary>
    /// Same scan without the section bound; units whose unitDefinition is "Wall" never count.
    /// </summary>
    public bool AnyUnitsOnLane(PlayerData ownedBy)
    {
        for (int sectionCounter=0; sectionCounter<sections.Length; sectionCounter++)
        {
            List<GameObject> units = GetSectionObjects(sectionCounter);
        
            foreach(GameObject go in units)
            {
                Unit unit = go.GetComponent<Unit>();
                
                if (unit != null && unit.unitDefinition != "Wall" && unit.player == ownedBy)
                {
                    return true;
                }
            }
        }
        
        return false;
    }

    /// <summary>
    /// Collects objects carrying SpawnableObject whose colliders overlap a 2-unit sphere at the
    /// section centre, half a section wide, so an object near a boundary can appear in two
    /// neighbouring sections. Indices outside 0 to 7 return null, not an empty list.
    /// </summary>
    public List<GameObject> GetSectionObjects(int section)
    {
        if (section < 0 || section > 7)
        {
            return null;
        }

        List<GameObject>  result = new List<GameObject>();
        Collider[] hitColliders;
        
        hitColliders = Physics.OverlapSphere(m_sections[section], 2.0f);

        foreach (Collider c in hitColliders) 
        {
            if 	(c.gameObject.GetComponent<SpawnableObject>() != null)
            {
                result.Add(c.gameObject);
            }
        }        
        return result;
    }
    
    /// <summary>
    /// Maps a point to its section, or -1 if it is more than 2 units off the lane in z or beyond x
    /// = ±16; e.g. x = 3 gives (3 + 16) / 4 = 4.75, truncated to 4, and x = 16 gives 8, clamped to
    /// 7.
    /// </summary>
    public int GetSection(Vector3 pos){
        if (Mathf.Abs(pos.z - transform.position.z) > 2.0f || Mathf.Abs(pos.x) > 16.0f )
        {
            return -1;
        }
        return Mathf.Clamp((int)((pos.x + 16.0f)/4.0f), 0, 7);
    }
    
    /// <summary>
    /// Straight-line distance from origin over laneLength, clamped to 0..1; a point on the lane at
    /// x = 0 gives 16 / 32 = 0.5, and offsets in y or z add to the distance.
    /// </summary>
    public float GetLaneProgress(Vector3 pos)
    {
        return Mathf.Clamp01(Vector3.Distance(origin, pos)/m_laneLength);
    }
    
    /// <summary>
    /// Shows one of the two highlights for t seconds, replacing any running countdown; repeated
    /// calls before it expires keep it lit without replaying the hover sound. With t of 0 or less
    /// nothing is switched on.
    /// </summary>
    public void EnableHighlight(float t, bool bBlocked)
    {
        m_highlightTime = t;
        if (m_highlightTime > 0.0f)
        {
            if (bBlocked)
            {
                m_laneBlockedHighlight.SetActive(true);
                m_laneHighlight.SetActive(false);
            }
            else
            {
                m_laneHighlight.SetActive(true);
                m_laneBlockedHighlight.SetActive(false);
            }

            if (m_laneHighlightSoundHasPlayed == false)
            {
                AudioController.PlayEvent("UI_HOVER_LANE");
                m_laneHighlightSoundHasPlayed = true;
            }
        }
    }

    /// <summary>
    /// The first call instantiates the shared pulse prefab as a child at the lane's local origin,
    /// rotated 90 degrees about x; later calls restart the existing effect.
    /// </summary>
    public void Pulse()
    {
        if(m_lanePulse == null)
        {
            GameObject go = (GameObject)GameObject.Instantiate(ControllerBattlefield.Instance.battlefieldPrefabsShared.PrefabLanePulseRef.m_asset, Vector3.zero, Quaternion.Euler(90, 0, 0));
            go.transform.parent = gameObject.transform;
            go.transform.localPosition = new Vector3(0, 0, 0);
            m_lanePulse = go.GetComponent<AnimatedTextureExtendedUV>();
        }
        else
        {
            m_lanePulse.Restart();
        }
    }
}
