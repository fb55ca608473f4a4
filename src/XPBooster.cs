/*
 * Tracks purchased XP boosters, each giving a 2x multiplier either for a number of matches or for
 * a span of real time, split into single-player and multiplayer kinds. A purchase activates the
 * booster in the slot for its ID and saves at once. GetCurrentMultiplier returns the multiplier of
 * the first active booster that fits the current mode, and MatchCompleted counts matches down.
 * ReadData and WriteData keep each booster's remaining matches and start time as XML attributes.
 */
using System;
using System.Xml;
using UnityEngine;

/// <summary>
/// WhoWantsToBeASquadLeaderBasic:
/// Attached to "XPBooster" game object
/// Script to control both time based and match based XP bonuses for players.
/// Causes an in game change to the XP awarded as well as to the UI of the "PlayerCard".
/// </summary>

public class XPBooster : MonoBehaviour 
{
    private class Booster
    {
        public InAppPurchaseValidator.InAppPurchaseID_e m_iapID { get; private set; }
        public bool m_multiplayer { get; private set; }

        public int m_matchesLeft;
        public int m_matchesToLast { get; private set; }
        public long m_startTime = -1;
        public float m_timeToLastSeconds { get; private set; }
        public float m_multiplier { get; private set; }

        public Booster(InAppPurchaseValidator.InAppPurchaseID_e iapID, int matchesToLast)
        {
            m_iapID = iapID;

            // A booster counts as multiplayer when its ID's enum value lies between IAP_2MTCH_01
            // and IAP_5MTCH_01 inclusive, so this depends on the enum's order.
            m_multiplayer = (iapID >= InAppPurchaseValidator.InAppPurchaseID_e.IAP_2MTCH_01) && (iapID <= InAppPurchaseValidator.InAppPurchaseID_e.IAP_5MTCH_01);
            m_timeToLastSeconds = -1;
            m_matchesToLast = matchesToLast;
            m_multiplier = 2.0f;
        }

        public Booster(InAppPurchaseValidator.InAppPurchaseID_e iapID, float timeToLastMinutes)
        {
            m_iapID = iapID;

            m_multiplayer = (iapID >= InAppPurchaseValidator.InAppPurchaseID_e.IAP_2MTCH_01) && (iapID <= InAppPurchaseValidator.InAppPurchaseID_e.IAP_5MTCH_01);
            // The duration arrives in minutes, so 60 gives 3600 seconds and 60*24 gives 86400;
            // matchesToLast -1 marks the booster as time-based.
            m_timeToLastSeconds = timeToLastMinutes * 60.0f;
            m_matchesToLast = -1;
            m_multiplier = 2.0f;
        }

        public void Activate()
        {
            // Buying again while the booster is active restarts its count or timer rather than
            // adding to it.
            if (m_matchesToLast > 0)
            {
                m_matchesLeft = m_matchesToLast;
            }
            else if (m_timeToLastSeconds > 0)
            {
                m_startTime = DateTime.UtcNow.Ticks;
                DebugOut.Log(m_iapID.ToString() + " activated at: " + m_startTime.ToString());
            }
        }

        public bool Active()
        {
            DebugOut.Log(m_iapID.ToString() + " Active check m_startTime at: " + m_startTime.ToString());
            DebugOut.Log(m_iapID.ToString() + " Active check DateTime.UtcNow.Ticks at: " + DateTime.UtcNow.Ticks.ToString());
            DebugOut.Log(m_iapID.ToString() + " Active check m_timeToLastSeconds at: " + m_timeToLastSeconds.ToString("0.00"));

            // A tick is 100 ns, so multiplying the elapsed ticks by 1e-7 gives seconds; for
            // example, 18,000,000,000 ticks are 1800 s, still under a 3600 s limit. A start time
            // of -1 means the timer never started.
            return (m_matchesLeft > 0) || ((m_startTime > 0) && ((DateTime.UtcNow.Ticks - m_startTime) * (float)1e-7 < m_timeToLastSeconds));
        }

        public void MatchPlayed()
        {
            if (m_matchesLeft > 0)
            {
                --m_matchesLeft;
            }
        }
    }
    /// <summary>
    /// Slot k must hold the booster whose ID has enum value k+1, because purchases and loading both
    /// index by (int)id - 1.
    /// </summary>
    private readonly Booster[] m_boosters = new Booster[]
    {
        new Booster(InAppPurchaseValidator.InAppPurchaseID_e.IAP_2MIN_01, 60.0f),
        new Booster(InAppPurchaseValidator.InAppPurchaseID_e.IAP_5MIN_01, 300.0f),
        new Booster(InAppPurchaseValidator.InAppPurchaseID_e.IAP_1DAY_01, 60.0f * 24.0f),
        new Booster(InAppPurchaseValidator.InAppPurchaseID_e.IAP_3MTCH_01, 3),
        new Booster(InAppPurchaseValidator.InAppPurchaseID_e.IAP_5MTCH_01, 5),
        
        new Booster(InAppPurchaseValidator.InAppPurchaseID_e.IAP_2MIN_01_S, 60.0f),
        new Booster(InAppPurchaseValidator.InAppPurchaseID_e.IAP_5MIN_01_S, 300.0f),
        new Booster(InAppPurchaseValidator.InAppPurchaseID_e.IAP_1DAY_01_S, 60.0f * 24.0f),
        new Booster(InAppPurchaseValidator.InAppPurchaseID_e.IAP_3MTCH_01_S, 3),
        new Booster(InAppPurchaseValidator.InAppPurchaseID_e.IAP_5MTCH_01_S, 5),
    };


    public void BoosterPurchased(InAppPurchaseValidator.InAppPurchaseID_e inAppPurchase)
    {
        DebugOut.Assert(((int)inAppPurchase < m_boosters.Length) && (m_boosters[(int)inAppPurchase-1].m_iapID == inAppPurchase));

        m_boosters[(int)inAppPurchase - 1].Activate();
        // Marks the preferences as changed before the save is written.
        Game.Instance.fileController.TouchPrefs();

        //changes are lost if we dont sync
        Game.Instance.fileController.SaveData();
    }

    public float GetCurrentMultiplier()
    {
        // Raid mode also counts as multiplayer. Only boosters of the matching kind apply, and the
        // first active one wins, so boosters do not stack.
        bool multiplayer = Game.Instance.RaidMode || NetworkController.Instance.InMultiplayerGame();

        foreach (var booster in m_boosters)
        {
            if (booster.Active() && (booster.m_multiplayer == multiplayer))
            {
                return booster.m_multiplier;
            }
        }

        return 1.0f;
    }

    public void MatchCompleted()
    {
        bool multiplayer = Game.Instance.RaidMode || NetworkController.Instance.InMultiplayerGame();

        foreach (var booster in m_boosters)
        {
            if (booster.Active() && (booster.m_multiplayer == multiplayer))
            {
                // Time-based boosters start with no matches left, so in practice this counts down
                // only match-based ones.
                booster.MatchPlayed();
            }
        }
    }

    public void ReadData(XmlDocument xmlFile)
    {
        XmlElement boosters = (XmlElement)xmlFile.SelectSingleNode("Player/Boosters");

        if (boosters != null)
        {
            foreach (InAppPurchaseValidator.InAppPurchaseID_e inAppPurchase in System.Enum.GetValues(typeof(InAppPurchaseValidator.InAppPurchaseID_e)))
            {
                if (inAppPurchase == InAppPurchaseValidator.InAppPurchaseID_e.IAP_MIN) continue;

                int i = (int)inAppPurchase - 1;
                // Skips enum values that have no slot in m_boosters.
                if (i < 0 || i >= m_boosters.Length) continue;
                
                string key = m_boosters[i].m_iapID.ToString();
                XmlElement element = (XmlElement)boosters.SelectSingleNode(key);

                // A booster with no element in the file keeps its current state.
                if(element != null)
                {
                    int temp;
                    XmlUtil.ReadIntAttr(element, "MatchesRemaining", out temp);
                    m_boosters[i].m_matchesLeft = temp;

                    XmlUtil.ReadLongAttr(element, "StartDateTime", out m_boosters[i].m_startTime);
                }
            }
        }
    }

    public void WriteData(XmlWriter xmlFile)
    {
        // ReadData looks under Player/Boosters, so this must be written inside the Player element
        // for the data to load back.
        xmlFile.WriteStartElement("Boosters");
        
        foreach (Booster booster in m_boosters)
        {
            xmlFile.WriteStartElement(booster.m_iapID.ToString());
                xmlFile.WriteAttributeString("MatchesRemaining", XmlConvert.ToString(booster.m_matchesLeft));
                xmlFile.WriteAttributeString("StartDateTime", XmlConvert.ToString(booster.m_startTime));
            xmlFile.WriteEndElement();
        }

        xmlFile.WriteEndElement();
    }
}
