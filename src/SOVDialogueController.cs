/*
 * Holds voice lines for units and buildings, grouped by faction, and plays a weighted-random clip
 * for a named event through the speaker's own dialogue component. Start keeps a single instance
 * and works out the player and opponent factions. It then trims the configured FactionDialogue
 * list to those two factions and caches each UnitDialogue by name. TriggerLine looks a speaker up
 * in that cache, checks a shared global cooldown and the line's own cooldown, picks a clip and
 * hands it to the component; only a successful play restarts both cooldowns. Components register
 * to learn their unit cooldown and the speech volume, and unregister when they are done.
 */
using UnityEngine;


using System.Collections.Generic;
using System;
using System.Linq;


public class SOVDialogueController : MonoBehaviour
{
    
    /// <summary>
    /// Configured data for every faction; InitUnitDialogue removes entries for factions that are
    /// not in the current match, so this list is changed at Start.
    /// </summary>
    public List<FactionDialogue> m_factionDialogue;
    /// <summary>
    /// Minimum seconds between any two successful lines from any speaker, unless a line sets
    /// m_ignoreGlobalCoolDown.
    /// </summary>
    public float m_globalCoolDown;
    /// <summary>
    /// Seconds since the last successful line; Update adds each frame's time and a successful
    /// TriggerLine resets it to zero.
    /// </summary>
    protected float m_globalCoolDownTimer;
    
    /// <summary>
    /// Faction ids that InitUnitDialogue compares case-insensitively; if GetFactions finds nothing
    /// to assign, they keep their inspector values.
    /// </summary>
    public string m_playerFaction;
    public string m_opponentFaction;

    
    /// <summary>
    /// Filled by RegisterDialogueComponent and emptied by UnRegisterDialogueComponent.
    /// </summary>
    private List<SOVDialogueComponent> m_activeDialogueComponents = new List<SOVDialogueComponent>();
    /// <summary>
    /// Keyed by UnitDialogue.m_name, which must equal the unit definition ID or the building type
    /// name for lookups to hit; the key comparison is case-sensitive.
    /// </summary>
    private Dictionary<string, UnitDialogue> m_unitDialogueCache = new Dictionary<string, UnitDialogue>();
    private AudioGroupComponent m_audioGroupComponent;
    
    /// <summary>
    /// Set by the first controller to run Start; any later controller destroys itself.
    /// </summary>
    public static SOVDialogueController instance { get; private set; }

    private void Start()
    {
        // A second controller destroys its whole game object before touching instance, so the
        // first controller and its cache stay in use.
        if (instance != null)
        {
            AudioController.Error("SOVDialogueController Destroyed!");
            DestroyImmediate(this.gameObject);
            return;
        }
             
        instance = this;
        DontDestroyOnLoad(this);
        AudioController.Log("SOVDialogueController Initializing");
        // Starting the timer at the full cooldown lets the first line play without waiting.
        this.m_globalCoolDownTimer = this.m_globalCoolDown;
        // Needs a parent transform; if the parent has no AudioGroupComponent, registration returns
        // a volume of 0.
        this.m_audioGroupComponent = this.transform.parent.GetComponent<AudioGroupComponent>();

        // Factions must be known before InitUnitDialogue, which filters on them.
        this.GetFactions();
        this.InitUnitDialogue();
    }

    private void GetFactions()
    {
        // Multiplayer and raid games read factions from the battlefield; other games read them
        // from the faction manager and the current single-player level.
        if (NetworkController.Instance.InMultiplayerGame() || Game.Instance.RaidMode)
        {
            if (ControllerBattlefield.Instance != null)
            {
                this.m_playerFaction = ControllerBattlefield.Instance.activePlayer.faction.FactionID.ToLower();
                if (Game.Instance.RaidMode == true)
                {
                    this.m_opponentFaction = ControllerBattlefield.Instance.player2.faction.FactionID.ToLower();
                }
                else
                {
                    // Scans every faction template for one whose DerivedFactionID equals the host
                    // info's faction; if several match the last one wins, and if none match the
                    // opponent faction keeps its previous value.
                    Faction temp = null;
                    for (int i = 0; i <  FactionManager.Instance.GetFactionNo(); ++i)
                    {
                        temp = FactionManager.Instance.GetFactionTemplate(i);
                        if (temp.DerivedFactionID == NetworkController.Instance.GetTheirHostInfo().m_faction)
                        {
                            this.m_opponentFaction = temp.FactionID;
                        }
                    }
                }
            }
        }
        else
        {
            if (FactionManager.Instance != null) { this.m_playerFaction = FactionManager.Instance.CurrentFaction.FactionID.ToString().ToLower(); }
            if (ControllerBattlefield.Instance != null) { this.m_opponentFaction = Game.Instance.singlePlayerProfile.faction.GetCurrentLevel().aiFaction.ToLower(); }
        }
    }
    
    private void InitUnitDialogue()
    {
        // Keeps only dialogue for the player or opponent faction, compared case-insensitively; in
        // a mirror match both names are equal and only that faction's entries remain.
        this.m_factionDialogue.RemoveAll((FactionDialogue) => {return FactionDialogue.m_name.ToLower() != this.m_opponentFaction.ToLower() && FactionDialogue.m_name.ToLower() != this.m_playerFaction.ToLower();});

        foreach (FactionDialogue factionDialogue in this.m_factionDialogue)
        {
            foreach (UnitDialogue unitDialogue in factionDialogue.m_unitDialogue)
            {
                // A unit name that appears under both remaining factions ends up holding the entry
                // from whichever faction comes later in the list.
                this.m_unitDialogueCache[unitDialogue.m_name] = unitDialogue;
                foreach (DialogueLine dialogueLine in unitDialogue.m_dialogueLines)
                {
                    // For the opponent's faction, when it differs from the player's, clips flagged
                    // m_spokenLine are dropped.
                    if (factionDialogue.m_name.ToLower() == this.m_opponentFaction.ToLower() && m_opponentFaction != m_playerFaction) { dialogueLine.m_audioClips.RemoveAll((DialogueClip clip) => {  bool flag = true; return clip.m_spokenLine == flag; }); }
                    // Clips tagged with a faction are kept only when the tag matches the opponent
                    // faction case-insensitively; untagged clips are kept for any opponent.
                    dialogueLine.m_audioClips.RemoveAll((DialogueClip) => { return DialogueClip.m_factionSpecific != string.Empty && DialogueClip.m_factionSpecific.ToLower() != this.m_opponentFaction.ToLower();});
                    // Sorted highest weighting first, so the selection loop in TriggerLine walks
                    // candidates in that order.
                    dialogueLine.m_audioClips = dialogueLine.m_audioClips.OrderByDescending((DialogueClip clip) => { return clip.m_weighting; }).ToList();
                }
            }
        }
    }

    /// <summary>
    /// Only the global timer advances here; per-line cooldowns are measured directly against
    /// Time.time.
    /// </summary>
    private void Update()
    {
        this.m_globalCoolDownTimer += Time.deltaTime;
    }

    /// <summary>
    /// Returns true only when a clip was handed to the unit's dialogue component and the component
    /// accepted it; every other path logs the reason and returns false. The lookup uses the unit
    /// definition ID, and lineId is matched case-insensitively against the first line with that
    /// name.
    /// </summary>
    public bool TriggerLine(Unit unit, string lineId)
    {
        UnitDialogue unitDialogue;
        if (this.m_unitDialogueCache.TryGetValue(unit.m_unitDefinition.ID, out unitDialogue))
        {
            foreach (DialogueLine dialogueLine in unitDialogue.m_dialogueLines)
            {
                if (dialogueLine.m_name.ToUpper() == lineId.ToUpper())
                {
                    // Global cooldown gate, which a line can bypass with m_ignoreGlobalCoolDown.
                    if (this.m_globalCoolDownTimer >= this.m_globalCoolDown || dialogueLine.m_ignoreGlobalCoolDown)
                    {
                        // Per-line cooldown is measured from m_timeLastPlayed in game time; an
                        // empty clip list also fails here and is logged as a cooldown failure.
                        if (Time.time - dialogueLine.m_timeLastPlayed >= dialogueLine.m_lineCoolDown && dialogueLine.m_audioClips.Count != 0)
                        {
                            DialogueClip dialogueClipToPlay = null;
                            // Weighted pick: a random roll between 0 and 1, where only clips
                            // weighted strictly above the roll are candidates, so clips weighted 0
                            // or below never play and higher weights qualify more often.
                            float lowest = UnityEngine.Random.Range(0.0f, 1.0f);

                            foreach (DialogueClip dialogueClip in dialogueLine.m_audioClips)
                            {
                                if (dialogueClip.m_weighting > lowest)
                                {
                                    if (dialogueClipToPlay != null)
                                    {
                                        // Because the list is sorted descending, each later
                                        // candidate has an equal or lower weight, so this coin
                                        // flip decides; with three candidates the third wins 50%
                                        // of the time, the second 25% and the first 25%.
                                        if (dialogueClipToPlay.m_weighting >= dialogueClip.m_weighting)
                                        {
                                            dialogueClipToPlay = (UnityEngine.Random.Range(0.0f, 1.0f) < 0.5) ? dialogueClipToPlay : dialogueClip;
                                        }
                                        else
                                        {
                                            dialogueClipToPlay = dialogueClip;
                                        }
                                    }
                                    else
                                    {
                                        dialogueClipToPlay = dialogueClip;
                                    }
                                }
                            }
                            
                            // Null when no clip's weighting exceeds the roll, for example a roll
                            // of 0.7 against weights 0.6 and 0.3.
                            if (dialogueClipToPlay != null)
                            {
                                AudioClip audioClipToPlay = null;
                                
                                audioClipToPlay = dialogueClipToPlay.m_audioClip;

                                // This else branch, logged as "No AudioClips", is also taken when
                                // the component is missing, the clip field is empty, or
                                // PlaySpeechEvent returns false.
                                if (unit.m_dialogueComponent != null && audioClipToPlay != null && unit.m_dialogueComponent.PlaySpeechEvent(audioClipToPlay, dialogueLine.m_lineTimeDelay) == true)
                                {
                                    // Both cooldowns restart only on a confirmed play.
                                    dialogueLine.m_timeLastPlayed = Time.time;
                                    this.m_globalCoolDownTimer = 0.0f;
                                    AudioController.LogDialogue("<color=green> SUCESS Played: " + audioClipToPlay + "\tUnit:" + unit + " || Ignored GlobalCooldown? " + dialogueLine.m_ignoreGlobalCoolDown + "</color>");
                                    return true;
                                }
                                else
                                {
                                    AudioController.LogDialogue("<color=red>FAILED TriggerLine: " + dialogueLine.m_name + "\t|| No AudioClips!  " + unit + "</color>");
                                    return false;
                                }
                            }
                            else
                            {
                                AudioController.LogDialogue("<color=red>FAILED TriggerLine: " + dialogueLine.m_name + "\t|| DialogueClipToPlay was NULL!  " + unit + "</color>");
                                return false;
                            }
                        }
                        else
                        {
                            AudioController.LogDialogue("<color=red>FAILED TriggerLine: " + dialogueLine.m_name + "\t\t|| LINE cooldown failed:  " + unit + "</color>");
                            return false;
                        }
                    }
                    else
                    {
                        AudioController.LogDialogue("<color=red>FAILED TriggerLine: " + dialogueLine.m_name + "\t\t|| GLOBAL cooldown failed:  " + unit + "</color>");
                        return false;
                    }
                }
            }
            // Reached when the unit has dialogue but no line named lineId.
            AudioController.LogDialogue("<color=red>FAILED TriggerLine, no DialogueLine for the event: " + lineId + "\t\t|| Unit: " + unit + "</color>");
            return false;
        }
        else
        {
            AudioController.Warn("Failed to Play Speech Event, could not find the " + unit + " unit in the Unit Dialogue definitions");
            return false;
        }
    }

    /// <summary>
    /// Same flow as the unit overload, but keyed by the building's type name, which the logs also
    /// use.
    /// </summary>
    public bool TriggerLine(Building building, string lineId)
    {
        UnitDialogue unitDialogue;
        // use building type for lookup, should equal dialogue component name.
        if (this.m_unitDialogueCache.TryGetValue(building.type.ToString(), out unitDialogue))
        {
            foreach (DialogueLine dialogueLine in unitDialogue.m_dialogueLines)
            {
                if (dialogueLine.m_name.ToUpper() == lineId.ToUpper())
                {
                    if (this.m_globalCoolDownTimer >= this.m_globalCoolDown || dialogueLine.m_ignoreGlobalCoolDown)
                    {
                        if (Time.time - dialogueLine.m_timeLastPlayed >= dialogueLine.m_lineCoolDown && dialogueLine.m_audioClips.Count != 0)
                        {
                            DialogueClip dialogueClipToPlay = null;
                            // Same weighted roll as for units: only clips above the roll compete,
                            // and each later candidate with an equal or lower weight wins a coin
                            // flip.
                            float lowest = UnityEngine.Random.Range(0.0f, 1.0f);

                            foreach (DialogueClip dialogueClip in dialogueLine.m_audioClips)
                            {
                                if (dialogueClip.m_weighting > lowest)
                                {
                                    if (dialogueClipToPlay != null)
                                    {
                                        if (dialogueClipToPlay.m_weighting >= dialogueClip.m_weighting)
                                        {
                                            dialogueClipToPlay = (UnityEngine.Random.Range(0.0f, 1.0f) < 0.5) ? dialogueClipToPlay : dialogueClip;
                                        }
                                        else
                                        {
                                            dialogueClipToPlay = dialogueClip;
                                        }
                                    }
                                    else
                                    {
                                        dialogueClipToPlay = dialogueClip;
                                    }
                                }
                            }

                            if (dialogueClipToPlay != null)
                            {
                                AudioClip audioClipToPlay = null;
                                
                                audioClipToPlay = dialogueClipToPlay.m_audioClip;

                                // Cooldowns restart only when the building's component accepts the
                                // clip.
                                if (building.m_dialogueComponent != null && audioClipToPlay != null && building.m_dialogueComponent.PlaySpeechEvent(audioClipToPlay, dialogueLine.m_lineTimeDelay) == true)
                                {
                                    dialogueLine.m_timeLastPlayed = Time.time;
                                    this.m_globalCoolDownTimer = 0.0f;
                                    AudioController.LogDialogue("<color=green> SUCESS Played: " + audioClipToPlay + "\tBuilding:" + building.type.ToString() + " || Ignored GlobalCooldown? " + dialogueLine.m_ignoreGlobalCoolDown + "</color>");
                                    return true;
                                }
                                else
                                {
                                    AudioController.LogDialogue("<color=red>FAILED TriggerLine: " + dialogueLine.m_name + "\t|| No AudioClips!  " + building.type.ToString() + "</color>");
                                    return false;
                                }
                            }
                            else
                            {
                                AudioController.LogDialogue("<color=red>FAILED TriggerLine: " + dialogueLine.m_name + "\t|| DialogueClipToPlay was NULL!  " + building.type.ToString() + "</color>");
                                return false;
                            }
                        }
                        else
                        {
                            AudioController.LogDialogue("<color=red>FAILED TriggerLine: " + dialogueLine.m_name + "\t\t|| LINE cooldown failed:  " + building.type.ToString() + "</color>");
                            return false;
                        }
                    }
                    else
                    {
                        AudioController.LogDialogue("<color=red>FAILED TriggerLine: " + dialogueLine.m_name + "\t\t|| GLOBAL cooldown failed:  " + building.type.ToString() + "</color>");
                        return false;
                    }
                }
            }
            AudioController.LogDialogue("<color=red>FAILED TriggerLine, no DialogueLine for the event: " + lineId + "\t\t|| Building: " + building.type.ToString() + "</color>");
            return false;
        }
        else
        {
            AudioController.Warn("Failed to Play Speech Event, could not find the " + building.type.ToString() + " building in the Unit Dialogue definitions");
            return false;
        }
    }

    /// <summary>
    /// Copies the type key and unit cooldown from the cached dialogue into the component and
    /// returns the parent group's real volume for speech; a unit with no cached dialogue is not
    /// added and gets 0.
    /// </summary>
    public float RegisterDialogueComponent(SOVDialogueComponent dialogueComponent, Unit unit)
    {
        UnitDialogue unitDialogue;
        if (this.m_unitDialogueCache.TryGetValue(unit.m_unitDefinition.ID, out unitDialogue))
        {
            dialogueComponent.m_unitType = unit.m_unitDefinition.ID;
            dialogueComponent.m_unitCoolDown = unitDialogue.m_unitCoolDown;
            this.m_activeDialogueComponents.Add(dialogueComponent);
            AudioController.LogDialogue("<color=white>Register DialogueUnitComponent: " + dialogueComponent + "</color>");

            if (this.m_audioGroupComponent != null) { return this.m_audioGroupComponent.m_realGroupVolume; }
            else { AudioController.Error("The DialogueController should always have a parent AudioGroupComponent, volume of speech WILL BE 0.0f"); return 0.0f; }
        }
        else
        {
            AudioController.Warn("Failed to Play Speech Event, could not find the " + unit.m_unitDefinition.ID  + " unit");
            return 0.0f;
        }
    }

    /// <summary>
    /// Removes the given component and also purges entries that Unity now reports as destroyed,
    /// since a destroyed component compares equal to null.
    /// </summary>
    public void UnRegisterDialogueComponent(SOVDialogueComponent dialogueComponent, Unit unit)
    {
        this.m_activeDialogueComponents.Remove(dialogueComponent);
        this.m_activeDialogueComponents.RemoveAll((SOVDialogueComponent) => { return SOVDialogueComponent == null; });
        AudioController.LogDialogue("<color=white>UnRegister DialogueComponent: " + dialogueComponent + "</color>");
    }

    /// <summary>
    /// Building version of registration, keyed by the building's type name.
    /// </summary>
    public float RegisterDialogueComponent(SOVDialogueComponent dialogueComponent, Building building)
    {
        UnitDialogue unitDialogue;
        if (this.m_unitDialogueCache.TryGetValue(building.type.ToString(), out unitDialogue))
        {
            dialogueComponent.m_unitType = building.type.ToString();
            dialogueComponent.m_unitCoolDown = unitDialogue.m_unitCoolDown;
            this.m_activeDialogueComponents.Add(dialogueComponent);
            AudioController.LogDialogue("<color=white>Register DialogueUnitComponent: " + dialogueComponent.m_unitType.ToString() + "</color>");

            if (this.m_audioGroupComponent != null) { return this.m_audioGroupComponent.m_realGroupVolume; }
            else { AudioController.Error("The DialogueController should always have a parent AudioGroupComponent, volume of speech WILL BE 0.0f"); return 0.0f; }
        }
        else
        {
            AudioController.Warn("Failed to Play Speech Event, could not find the " + building.type.ToString() + " building");
            return 0.0f;
        }
    }

    public void UnRegisterDialogueComponent(SOVDialogueComponent dialogueComponent, Building building)
    {
        this.m_activeDialogueComponents.Remove(dialogueComponent);
        this.m_activeDialogueComponents.RemoveAll((SOVDialogueComponent) => { return SOVDialogueComponent == null; });
        AudioController.LogDialogue("<color=white>UnRegister DialogueUnitComponent: " + dialogueComponent + "</color>");
    }

    #region Serialization
   
    /// <summary>
    /// Serialized containers edited in the inspector, nested as faction, then unit or building,
    /// then named line, then weighted clips.
    /// </summary>
    [Serializable]
    public class FactionDialogue
    {
        public string m_name;
        public List<UnitDialogue> m_unitDialogue;
    }
    
    [Serializable]
    public class UnitDialogue
    {
        public string m_name;
        public List<DialogueLine> m_dialogueLines;
        /// <summary>
        /// Copied into each registered component as its m_unitCoolDown.
        /// </summary>
        public float m_unitCoolDown = 10.0f;
    }

    [Serializable]
    public class DialogueLine
    {
        public string m_name;
        /// <summary>
        /// Seconds that must pass after m_timeLastPlayed before this line can play again.
        /// </summary>
        public float m_lineCoolDown = 10.0f;
        /// <summary>
        /// Passed to PlaySpeechEvent together with the clip.
        /// </summary>
        public float m_lineTimeDelay;
        /// <summary>
        /// Game time of the last successful play, written by TriggerLine.
        /// </summary>
        [HideInInspector] public float m_timeLastPlayed;
        public bool m_ignoreGlobalCoolDown;
        public List<DialogueClip> m_audioClips;
    }

    [Serializable]
    public class DialogueClip
    {
        public AudioClip m_audioClip;
        /// <summary>
        /// Empty means the clip can be used against any opponent; otherwise it must name the
        /// opponent faction.
        /// </summary>
        public string m_factionSpecific;
        /// <summary>
        /// Clips with this flag set are removed from the opponent faction's lines at Start.
        /// </summary>
        public bool m_spokenLine;
        /// <summary>
        /// Compared against a roll between 0 and 1, so a weight of 1 qualifies on almost every
        /// roll.
        /// </summary>
        public float m_weighting = 1.0f;
    }

    #endregion
}
