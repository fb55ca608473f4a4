/*
 * Keeps a single player profile and a multiplayer profile for every faction in two dictionaries
 * keyed by DerivedFactionID. The current profiles are the entries for FactionManager's current
 * faction. InitPlayerData fills the profiles from encrypted files under persistentDataPath and
 * makes new profiles where a file can't be read. m_bLoading is raised while profiles are read, and
 * SaveData writes nothing while it is set. The preferences are read once. They are written by
 * every SaveData, or by SavePrefs after TouchPrefs. Besides the two flags, their file carries the
 * login, the audio controller's data and the XP boosters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// The player's saves in persistentDataPath, each an XML file encrypted with SimpleEncryption:
/// a single player and a multiplayer profile for every faction (in the form PlayerData and
/// MultiplayerPlayerData write), and the preferences (settings, login, audio, XP boosters).
/// The current profiles are those of the faction chosen in FactionManager.
/// </summary>
public class FileController
{
    public class Preferences
    {
        public bool hardCoreModeEnabled;
        public bool bRatedGame;
    }

    private const string PREFS_FILE_NAME = "Preferences.xml";
    /// <summary>
    /// Written as the root's version attribute; LoadPrefs does not read it back.
    /// </summary>
    private const int PREFS_VERSION = 1;

    /// <summary>
    /// Public, and cleared and rebuilt on every InitPlayerData.
    /// </summary>
    public Dictionary<string, MultiplayerPlayerData> m_multiplayerProfiles = new Dictionary<string, MultiplayerPlayerData>();
    private Dictionary<string, PlayerData> m_profiles = new Dictionary<string, PlayerData>();

    // Reading a profile learns its skills, and learning a skill saves: no saving while we read.
    private bool m_bLoading = false;
    /// <summary>
    /// Set by TouchPrefs and cleared at the end of WritePrefs, so a SaveData also clears it.
    /// </summary>
    private bool m_bPrefsTouched = false;

    public Preferences preferences { get; private set; }

    #region Paths
    public static string GetFullPath(string fileName)
    {
        // Example: a faction whose DerivedFactionID is "A" saves to A_SP.xml and A_MP.xml in this
        // folder.
        return Application.persistentDataPath + "/" + fileName;
    }

    public static string GetMPSaveNameFromFaction(Faction faction)
    {
        return faction.DerivedFactionID + "_MP.xml";
    }

    private static string GetSaveNameFromFaction(Faction faction)
    {
        return faction.DerivedFactionID + "_SP.xml";
    }
    #endregion

    #region Profiles
    public PlayerData currentProfile
    {
        get
        {
            // Stays null when no faction is chosen or when InitPlayerData has not yet added that
            // faction.
            PlayerData profile = null;
            Faction faction = FactionManager.Instance.CurrentFaction;
            if (faction != null)
            {
                m_profiles.TryGetValue(faction.DerivedFactionID, out profile);
            }
            return profile;
        }
    }

    public MultiplayerPlayerData currentMultiplayerProfile
    {
        get
        {
            Faction faction = FactionManager.Instance.CurrentFaction;
            if (faction == null)
            {
                return null;
            }
            return MultiplayerProfileFromFaction(faction.DerivedFactionID);
        }
    }

    public MultiplayerPlayerData MultiplayerProfileFromFaction(string factionID)
    {
        MultiplayerPlayerData profile = null;
        m_multiplayerProfiles.TryGetValue(factionID, out profile);
        return profile;
    }

    // (Re)reads the preferences the first time, and every faction's profiles, from their files (new
    // profiles where there is none).
    public void InitPlayerData()
    {
        // The finally block lowers the flag even if an exception escapes, for example from
        // CreateFaction.
        m_bLoading = true;
        try
        {
            if (preferences == null)
            {
                // Only the first call reads the file; later reloads keep the preferences in
                // memory.
                LoadPrefs();
            }

            // Until the loop reaches a faction, its current profile reads as null.
            m_profiles.Clear();
            m_multiplayerProfiles.Clear();

            for (int i = 0; i < FactionManager.Instance.GetFactionNo(); i++)
            {
                string factionID = FactionManager.Instance.GetFactionTemplate(i).DerivedFactionID;

                PlayerData profile = new PlayerData(PlayerData.PLAYER_TYPE.PLAYER_HUMAN, FactionManager.Instance.CreateFaction(factionID));
                if (!ReadSave(profile, GetSaveNameFromFaction(profile.faction)))
                {
                    // A failed read may have filled part of the profile, so it is discarded for a
                    // fresh one.
                    profile = new PlayerData(PlayerData.PLAYER_TYPE.PLAYER_HUMAN, FactionManager.Instance.CreateFaction(factionID));
                }
                m_profiles[factionID] = profile;

                MultiplayerPlayerData multiplayerProfile = new MultiplayerPlayerData(PlayerData.PLAYER_TYPE.PLAYER_HUMAN, FactionManager.Instance.CreateFaction(factionID));
                if (!ReadSave(multiplayerProfile, GetMPSaveNameFromFaction(multiplayerProfile.faction)))
                {
                    multiplayerProfile = new MultiplayerPlayerData(PlayerData.PLAYER_TYPE.PLAYER_HUMAN, FactionManager.Instance.CreateFaction(factionID));
                }
                m_multiplayerProfiles[factionID] = multiplayerProfile;
            }
        }
        finally
        {
            m_bLoading = false;
        }
    }

    // Fills the profile from its file when there is one; false when the file can't be read.
    private bool ReadSave(PlayerData profile, string fileName)
    {
        string path = GetFullPath(fileName);
        if (!File.Exists(path))
        {
            // No file means a new profile, and that counts as success. Only an existing file that
            // fails to decrypt or parse returns false.
            return true;
        }

        try
        {
            profile.ReadXMLFromDecryptedString(SimpleEncryption.DecryptFile(path));
            return true;
        }
        catch (Exception e)
        {
            DebugOut.LogError("Could not read the save " + path + ", starting a new profile: " + e.Message);
            return false;
        }
    }

    // The current multiplayer save as text, to send to the other player.
    public string LoadDecryptedDataForCurrentMultiplayerProfile()
    {
        MultiplayerPlayerData profile = currentMultiplayerProfile;
        string fileName = GetMPSaveNameFromFaction(profile.faction);
        // Writes the save first when none exists, so there is a file to decrypt. This needs a
        // current faction and a loaded profile, because profile is used without a null check.
        if (!File.Exists(GetFullPath(fileName)))
        {
            profile.SaveData(fileName);
        }
        return SimpleEncryption.DecryptFile(GetFullPath(fileName));
    }

    // Fills the (remote) player's profile from the save text the other player sent.
    public void InitPlayerDataFromDecryptedData(PlayerData player, string decryptedData)
    {
        // Same guard as InitPlayerData; the finally block lowers it even if parsing throws.
        m_bLoading = true;
        try
        {
            player.ReadXMLFromDecryptedString(decryptedData);
        }
        finally
        {
            m_bLoading = false;
        }
    }

    // Saves the current single player and multiplayer profiles, and the preferences.
    public void SaveData()
    {
        if (m_bLoading)
        {
            return;
        }

        PlayerData profile = currentProfile;
        if (profile != null)
        {
            profile.SaveData(GetSaveNameFromFaction(profile.faction));
        }

        MultiplayerPlayerData multiplayerProfile = currentMultiplayerProfile;
        if (multiplayerProfile != null)
        {
            multiplayerProfile.SaveData(GetMPSaveNameFromFaction(multiplayerProfile.faction));
        }

        // Written on every SaveData, whether or not TouchPrefs was called.
        if (preferences != null)
        {
            WritePrefs();
        }
    }

    public void SaveAllMultiplayerSaves(bool upload)
    {
        // Covers every faction's multiplayer profile, not only the current one.
        foreach (MultiplayerPlayerData profile in m_multiplayerProfiles.Values)
        {
            if (upload)
            {
                profile.SaveAndUpload();
            }
            else
            {
                profile.SaveData(GetMPSaveNameFromFaction(profile.faction));
            }
        }
    }
    #endregion

    #region Preferences
    // Marks the preferences as changed, for SavePrefs.
    public void TouchPrefs()
    {
        // Nothing is written here; SavePrefs or SaveData does the writing.
        m_bPrefsTouched = true;
    }

    // Writes the preferences if they were touched since the last write.
    public void SavePrefs()
    {
        if (m_bPrefsTouched && preferences != null)
        {
            WritePrefs();
        }
    }

    // <Player version="1">
    //   <Preferences hardCoreModeEnabled="False" bRatedGame="False" />
    //   <Login email="" passwordHash="" />
    //   <AudioPrefs ... />  (SOVAudioController)
    //   <Boosters> ... </Boosters>  (XPBooster)
    // </Player>
    private void LoadPrefs()
    {
        // Created before any check, so preferences is never null afterwards. Both flags stay false
        // when the file is missing or unreadable.
        preferences = new Preferences();

        string path = GetFullPath(PREFS_FILE_NAME);
        if (!File.Exists(path))
        {
            return;
        }

        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, the parser fetches no external DTDs or entities.
        xmlDoc.XmlResolver = null;
        try
        {
            xmlDoc.LoadXml(SimpleEncryption.DecryptFile(path));
        }
        catch (Exception e)
        {
            // A failed decrypt or parse keeps the defaults and skips the login, audio and booster
            // sections too.
            DebugOut.LogError("Could not read the preferences " + path + ": " + e.Message);
            return;
        }

        XmlElement root = xmlDoc.DocumentElement;

        XmlElement prefsElement = root.SelectSingleNode("Preferences") as XmlElement;
        if (prefsElement != null)
        {
            // A missing or unparseable attribute yields false. WritePrefs writes bool.ToString(),
            // which is "True" or "False", and TryParse accepts both.
            bool.TryParse(prefsElement.GetAttribute("hardCoreModeEnabled"), out preferences.hardCoreModeEnabled);
            bool.TryParse(prefsElement.GetAttribute("bRatedGame"), out preferences.bRatedGame);
        }

        XmlElement loginElement = root.SelectSingleNode("Login") as XmlElement;
        // The login is applied only with a non-empty email and when SERVERCOMMS exists when the
        // file is read.
        if (loginElement != null && !string.IsNullOrEmpty(loginElement.GetAttribute("email")) && NetworkController.SERVERCOMMS != null)
        {
            NetworkController.SERVERCOMMS.SetUserLoginData(loginElement.GetAttribute("email"), loginElement.GetAttribute("passwordHash"));
        }

        // The audio controller and the boosters each get the whole document and read their own
        // sections.
        SOVAudioController audioController = (SOVAudioController)UnityEngine.Object.FindObjectOfType(typeof(SOVAudioController));
        if (audioController != null)
        {
            audioController.ReadData(xmlDoc);
        }

        if (Game.XPBOOSTER != null)
        {
            Game.XPBOOSTER.ReadData(xmlDoc);
        }
    }

    private void WritePrefs()
    {
        string path = GetFullPath(PREFS_FILE_NAME);

        // Overwrites the file with plain XML. It is closed before EncryptFile encrypts it in
        // place, so the encryption sees the complete document.
        XmlWriter xmlFile = XmlWriter.Create(path, null);
        xmlFile.WriteStartDocument();
        xmlFile.WriteStartElement("Player");
        xmlFile.WriteAttributeString("version", PREFS_VERSION.ToString());

        xmlFile.WriteStartElement("Preferences");
        xmlFile.WriteAttributeString("hardCoreModeEnabled", preferences.hardCoreModeEnabled.ToString());
        xmlFile.WriteAttributeString("bRatedGame", preferences.bRatedGame.ToString());
        xmlFile.WriteEndElement();

        // Without SERVERCOMMS there is no Login element, so a stored login is left out of this
        // write.
        if (NetworkController.SERVERCOMMS != null)
        {
            xmlFile.WriteStartElement("Login");
            xmlFile.WriteAttributeString("email", NetworkController.SERVERCOMMS.m_loginEmail ?? string.Empty);
            xmlFile.WriteAttributeString("passwordHash", NetworkController.SERVERCOMMS.m_passwordHash ?? string.Empty);
            xmlFile.WriteEndElement();
        }

        SOVAudioController audioController = (SOVAudioController)UnityEngine.Object.FindObjectOfType(typeof(SOVAudioController));
        if (audioController != null)
        {
            audioController.WriteData(xmlFile);
        }

        if (Game.XPBOOSTER != null)
        {
            Game.XPBOOSTER.WriteData(xmlFile);
        }

        xmlFile.WriteEndElement();
        xmlFile.WriteEndDocument();
        xmlFile.Flush();
        xmlFile.Close();

        SimpleEncryption.EncryptFile(path);
        // Cleared only after the file is written and encrypted.
        m_bPrefsTouched = false;
    }
    #endregion
}
