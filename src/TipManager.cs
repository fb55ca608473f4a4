/*
 * Persistent singleton that supplies localised tips. Awake builds string keys of the form
 * S_<define>_TIP_<n>, numbered from 1, for a general set and for each faction entry. The keys are
 * dealt from shuffled bags, so no key repeats until its bag is used up. GetRandomTip picks between
 * the current faction's bag and the general one, weighted by their sizes, and looks the chosen key
 * up in StringDB.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TipManager : MonoBehaviour
{
    #region Hand rolled singleton code

    public static TipManager Instance { get; private set; }

    #endregion

    public string generalTipDefine;
    public int generalTipCount;

    [Serializable]
    public class FactionTip
    {
        public string faction;
        public string tipDefine;
        public int tipCount;
    }
    public FactionTip[] factionTips;

    #region Define-specific keybags

    /// <summary>
    /// Deals keys in shuffled order without repeats and reshuffles after the last one; a bag built
    /// from an empty array throws on its first GetKey.
    /// </summary>
    private class KeyBag
    {
        private int curIdx;
        private string[] keys;
        public readonly int count;

        public KeyBag(string[] keys_)
        {
            curIdx  = 0;
            keys    = keys_;
            count   = keys.Length;

            Shuffle();
        }

        public string GetKey()
        {
            string key = keys[curIdx++];

            if(curIdx == keys.Length)
            {
                Shuffle();
                curIdx = 0;
            }

            return key;
        }

        private void Shuffle()
        {
            for (int i = 0; i < keys.Length - 1; ++i)
            {
                int other = UnityEngine.Random.Range(i + 1, keys.Length);
                
                string temp = keys[i];
                keys[i] = keys[other];
                keys[other] = temp;
            }
        }
    }

    private KeyBag generalKeyBag;
    private Dictionary<string, KeyBag> tipKeysByFaction;

    #endregion

    protected void Awake()
    {
        if (Instance != null)
        {
            DebugOut.LogError("More than one TipManager object detected");
            // A second instance destroys its own object and returns, so the first one stays
            // registered.
            GameObject.DestroyImmediate(this.gameObject); return;
        }

        Instance = this;
        // Kept alive across scene loads.
        DontDestroyOnLoad(this);

        // General tips
        {
            string[] generalKeys = new string[generalTipCount];
            
            string keyFormat = "S_{0}_TIP_{1}";
            for (int i = 0; i < generalKeys.Length; i++)
            {
                // For example, define GEN with a count of 3 gives S_GEN_TIP_1 to S_GEN_TIP_3.
                generalKeys[i] = string.Format(keyFormat, generalTipDefine, i + 1);
            }
            
            generalKeyBag = new KeyBag(generalKeys);
        }

        // Faction tips
        {
            tipKeysByFaction = new Dictionary<string, KeyBag>(factionTips.Length);

            foreach (FactionTip factionTip in factionTips)
            {
                string[] tipKeys = new string[factionTip.tipCount];

                string keyFormat = "S_{0}_TIP_{1}";
                for (int i = 0; i < tipKeys.Length; i++)
                {
                    tipKeys[i] = string.Format(keyFormat, factionTip.tipDefine, i + 1);
                }

                // A faction listed twice makes Dictionary.Add throw.
                tipKeysByFaction.Add(factionTip.faction, new KeyBag(tipKeys));
            }
        }
    }

    public string GetRandomTip()
    {
        if (FactionManager.Instance == null)
        {
            return StringDB.Get(generalKeyBag.GetKey());
        }
        
        string currentFaction;
        
        // Falls back to the single-player profile's faction when none is current, and to general
        // tips when neither exists.
        if (FactionManager.Instance.CurrentFaction != null)
        {
            currentFaction = FactionManager.Instance.CurrentFaction.FactionID;
        }
        else if(Game.Instance.singlePlayerProfile != null)
        {
            currentFaction = Game.Instance.singlePlayerProfile.faction.FactionID;
        }
        else
        {
            return StringDB.Get(generalKeyBag.GetKey());
        }
        
        if (tipKeysByFaction.ContainsKey(currentFaction))
        {
            KeyBag factionBag = tipKeysByFaction[currentFaction];
            
            // Faction tips are picked in proportion to bag size, so 5 faction keys and 15 general
            // keys give a 0.25 chance of a faction tip.
            float factionChance     = (float)factionBag.count / (factionBag.count + generalKeyBag.count);
            float rand              = UnityEngine.Random.Range(0.0f, 1.0f);

            return StringDB.Get(rand <= factionChance ? factionBag.GetKey() : generalKeyBag.GetKey());
        }
        else
        {
            return StringDB.Get(generalKeyBag.GetKey());
        }
    }

    private static void FindStaticInstanceIfNecessary()
    {
    }

    public static string RandomTip
    {
        get
        {
            FindStaticInstanceIfNecessary();
            // Throws if no TipManager has run Awake, since Instance is still null.
            return Instance.GetRandomTip();
        }
    }
}
