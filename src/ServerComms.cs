using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;



public class ServerComms : MonoBehaviour
{
    public uint m_userID
    {
        get;
        private set;
    }


    public String CachedRaidData
    {
        get;
        private set;
    }

    public String m_loginEmail
    {
        get;
        private set;
    }

    public String m_passwordHash
    {
        get;
        private set;
    }

    

    private readonly String m_databaseServerAddress = System.Environment.GetEnvironmentVariable("SOV_SERVER") ?? "https://ft1.gameserver.example/";

    private readonly String m_postFactionWinString = "ft/ft_post.php?faction_id=*faction*&score=*score*";
    private readonly String m_getFactionScoresString = "ft/ft_results.php";
    private readonly String m_assetRevsAddress = "settings/LiveRevs.php";
    private Dictionary<int, int> m_factionScores = new Dictionary<int, int>();
    private Dictionary<int, string> m_roundFactionwinners = new Dictionary<int, string>();
    private int m_currentRound = -1;

    private int m_raidModeModulus = 10; // one in x chance of getting raid mode data - here for to be controlled by the server


    void Awake()
    {
        m_userID = 0; // no one is logged in on awake

        GetLatestFactionScores();
    }


    public bool LoggedIn()
    {
        return m_userID != 0;
    }

    public void SetUserLoginData(String email, String passwordHash)
    {
        m_loginEmail = email;
        m_passwordHash = passwordHash;
    }



    // strips the []] brackets essentailly - here so it can be easily changed in the furture, (i've had an issue where the network may return error but no responce while at the same time caching the error message)
    private String StripJson(String input)
    {
        return input.Replace("[{", String.Empty).Replace("}]", String.Empty).Replace("\"", String.Empty); // the 3rd replace strips " characters
    }
    private String[] StripAndSplitJson(String input)
    {
        return StripJson(input).Split(','); 
    }



    // this is the main reason the server connection is needed - all match results are submitted to the server which count them up and display them on the web portal
    public void PostFactionWin(int factionID, int score)
    {
        StartCoroutine(PostFactionWinInternal(factionID, score));
    }

    IEnumerator PostFactionWinInternal(int factionID, int score)
    {
        String putString = m_databaseServerAddress + m_postFactionWinString.Replace("*faction*", factionID.ToString()).Replace("*score*", score.ToString());
        WWW putRequest = new WWW(putString);
        yield return putRequest;
        if (putRequest.error != null)
        {
            DebugOut.LogError("Error: " + putRequest.error + " while attempting to PostFactionWinInternal");
        }
    }


    // we ask for updates every 20 seconds until the current round number has been received
    public void GetLatestFactionScores()
    {
        StartCoroutine(InternalGetFactionScores(String.Empty));
        Invoke("GetLatestFactionScores", 20.0f);
    }
    IEnumerator InternalGetFactionScores(String roundSpecifier) // the roundSpecifier is either empty, in which case we go for the current round data, or contains something like ?round=27 in which case we go got historical round data
    {

        WWW getRequest = new WWW(m_databaseServerAddress + m_getFactionScoresString + roundSpecifier);
        yield return getRequest;
        if (getRequest.error != null)
        {
            DebugOut.LogError("Error: " + getRequest.error + " while attempting to InternalGetLatestFactionScores");
        }
        else
        {
            int highestScore = -1;
            int highestScoringFactionID = -1;
            String[] enteries = getRequest.text.Split(',');
            foreach (String entry in enteries)
            {
                if (entry.Contains("round")) // this is the last bit of text returned after all the faction results, it breaks out
                {
                    int roundNum = int.Parse(entry.Split(':')[1]);
                    if (roundSpecifier == String.Empty) // if there was no roundSpecifier then were after the current round results, so get them :)
                    {
                        m_currentRound = roundNum;
                        CancelInvoke("GetLatestFactionScores"); // stop polling now that the current round is known
                    }
                    else // we only want some historical round data
                    {
                        if (highestScoringFactionID > -1)
                        {
                            if (m_roundFactionwinners.ContainsKey(roundNum))
                                m_roundFactionwinners[roundNum] = FactionManager.Instance.GetFavtionFromServerID(highestScoringFactionID).FactionID;
                            else
                                m_roundFactionwinners.Add(roundNum, FactionManager.Instance.GetFavtionFromServerID(highestScoringFactionID).FactionID);
                        }
                    }
                    break;
                }
                if (entry.Contains("error"))
                    continue;

                String factionIDString = entry.Split(':')[0].Replace("\"", String.Empty).Replace("{", String.Empty);
                String scoreString = entry.Split(':')[1];
                int factionID = int.Parse(factionIDString);
                int factionScore = int.Parse(scoreString);
                if (factionScore >= highestScore) // was equal to zero before, but raid factions can't win (faction id's < 0)
                {
                    highestScoringFactionID = factionID;
                    highestScore = factionScore;
                }

                if (roundSpecifier == String.Empty) // we don't want to override current round data for historical rounds...
                {
                    if (m_factionScores.ContainsKey(factionID))
                        m_factionScores[factionID] = factionScore;
                    else
                        m_factionScores.Add(factionID, factionScore);
                }
            }
        }
    }

    public int GetFactionScore(int factionID)
    {
        if (m_factionScores.ContainsKey(factionID))
            return m_factionScores[factionID];

        return 0; // no score recorded for this faction
    }


    // this checks to see if the user email address is already in use
    public delegate void UserQueryFinished(bool success);

    public void UserAlreadyExists(String emailAddress, UserQueryFinished callback)
    {
        StartCoroutine(InternalUserAlreadyExists(emailAddress, callback));
    }

    IEnumerator InternalUserAlreadyExists(String emailAddress, UserQueryFinished callback)
    {

        String urlExtra = "multiplayer/MPRequestsV2.php?task=exists&emailAdd=" + WWW.EscapeURL(emailAddress);
        WWW getRequest = new WWW(m_databaseServerAddress + urlExtra);
        yield return getRequest;
        if (getRequest.error != null || getRequest.text.StartsWith("\"Failed") || getRequest.text.StartsWith("Failed"))
        {
            if (getRequest.error != null)
                DebugOut.LogError("Error: " + getRequest.error + " while attempting to InternalAlreadyExistingUser");

            callback.Invoke(false);
        }
        else
        {
            callback.Invoke(true);
        }
    }

    //only actually need to call this once on startup , to log in as an existing user since we store them in prefs
    public void Login(UserQueryFinished callback = null)
    {
        if (!String.IsNullOrEmpty(m_loginEmail) && !String.IsNullOrEmpty(m_passwordHash))
        {
            StartCoroutine(InternalLogin(callback));
        }
        else // you must login before any login request will work, this state should not happen except sometimes when it does
        {
            if (callback != null) // we're coing here to get as many settings as possible and can ignore login failing (except for special cases like the loginmenu)
                callback.Invoke(false); // just assume if there is an error it's because we can't log in

            GetSettingsVersions();
        }
        
    }


    IEnumerator InternalLogin(UserQueryFinished callback = null)
    {
        String urlExtra = "multiplayer/MPRequestsV2.php?task=login2&emailAdd=" + WWW.EscapeURL(m_loginEmail) + "&passHash=" + m_passwordHash;
        if (!Versions.finalBuild)
        {
            urlExtra += "&DEV=1"; // can set this in the login via engine
        }
        Debug.Log("login: " + m_databaseServerAddress);
        WWW getRequest = new WWW(m_databaseServerAddress + urlExtra);
        yield return getRequest;

        if (getRequest.error != null || getRequest.text.StartsWith("\"Failed") || getRequest.text.StartsWith("Failed"))
        {
            if (getRequest.error != null)
                DebugOut.LogError("Error: " + getRequest.error + " while attempting to InternalLogin");

            // failed to confirm user or log in
            if (callback != null)
                callback.Invoke(false);
        }
        else
        {
            yield return StartCoroutine( ProcessLogInData(getRequest.text)); // login responce contains most of the data we need, so put this here...
            // we have a word with a coroutine living longer than the instance calling it, as it freaks out and stops, so we have to make sure this stays on the same coroutine
            if (callback != null)
                callback.Invoke(true);
        }
    }

    public void Register(String email, String passwordHash, String username, UserQueryFinished callback)
    {
        if (!String.IsNullOrEmpty(email) && !String.IsNullOrEmpty(passwordHash) && !String.IsNullOrEmpty(username))
        {
            StartCoroutine(InternalRegister(email, passwordHash, username, callback));
        }
        else
        {
            callback.Invoke(false); // just assume if there is an error it's because we can't log in
        }

    }

    IEnumerator InternalRegister(String email, String passwordHash, String username, UserQueryFinished callback)
    {
        String urlExtra = "multiplayer/MPRequestsV2.php?task=reg2&emailAdd=" + WWW.EscapeURL(email) + "&passHash=" + passwordHash + "&uname=" + WWW.EscapeURL(username);
        if (!Versions.finalBuild)
        {
            urlExtra += "&DEV=1";
        }
        WWW getRequest = new WWW(m_databaseServerAddress + urlExtra);
        yield return getRequest;

        if (getRequest.error != null || getRequest.text.StartsWith("\"Failed") || getRequest.text.StartsWith("Failed"))
        {
            if (getRequest.error != null)
                DebugOut.LogError("Error: " + getRequest.error + " while attempting to InternalRegister");

            callback.Invoke(false);
        }
        else
        {
            yield return StartCoroutine(ProcessLogInData(getRequest.text)); // login responce contains most of the data we need, so put this here...
            // we have a word with a coroutine living longer than the instance calling it, as it freaks out and stops, so we have to make sure this stays on the same coroutine

            callback.Invoke(true);
        }
    }

    private IEnumerator ProcessLogInData(String returnedResult) // this is also called when re-loging into the game (if it was started without wifi turned on)
    {
        DebugOut.Log("ProcessLogInData" + returnedResult);

        // the server returns 2 different types of json strings, one for player data, then the current round
        int joinIndex = returnedResult.IndexOf("}][{"); // this find emarks the end of the first brace, we add one
        int secondJoinIndex = returnedResult.LastIndexOf("}]{"); // get the last occurance of this, out current round is appeneded to it
        String[] varsArray = StripAndSplitJson(returnedResult.Substring(0, joinIndex));

        m_userID = uint.Parse(varsArray[0].Split(':')[1]);
        float elo = float.Parse(varsArray[1].Split(':')[1], CultureInfo.InvariantCulture);
        int DarkAngelsWins = int.Parse(varsArray[2].Split(':')[1]);
        int DarkAnglesLosses = int.Parse(varsArray[3].Split(':')[1]);
        int OrksWins = int.Parse(varsArray[4].Split(':')[1]);
        int OrksLosses = int.Parse(varsArray[5].Split(':')[1]);
        String DarkAnglesSave = varsArray[6].Split(':')[1];
        String OrksSave = varsArray[7].Split(':')[1];
        int currentRound = int.Parse(varsArray[8].Split(':')[1]);
        int campaignsFought = int.Parse(varsArray[9].Split(':')[1]);
        int DarkAnglesCurrentRoundMatches = int.Parse(varsArray[10].Split(':')[1]);
        int OrksCurrentRoundMatches = int.Parse(varsArray[11].Split(':')[1]);
        String username = varsArray[12].Split(':')[1];
        String DLC = varsArray[13].Split(':')[1];
        String BadOrksSave = varsArray[14].Split(':')[1];
        String DeathOrksSave = varsArray[15].Split(':')[1];
        String ImpgGSave = varsArray[16].Split(':')[1];
        int ImpGWins = int.Parse(varsArray[17].Split(':')[1]);
        int ImpGLosses = int.Parse(varsArray[18].Split(':')[1]);
        int ImpGCurrentRoundMatches = int.Parse(varsArray[19].Split(':')[1]);
        Game.AquireDLC(DLC, true, false); 

        HandleRetrievedSettingsData(returnedResult.Substring(joinIndex, secondJoinIndex - joinIndex));

        varsArray = StripAndSplitJson(returnedResult.Substring(secondJoinIndex, returnedResult.Length - secondJoinIndex));
        m_currentRound = int.Parse(varsArray[0].Split(':')[1].Replace("}", String.Empty));


        DarkAnglesSave = WWW.UnEscapeURL(DarkAnglesSave).Replace(@"\/", @"/").Replace(@"\", "\"");
        OrksSave = WWW.UnEscapeURL(OrksSave).Replace(@"\/", @"/").Replace(@"\", "\"");
        BadOrksSave = WWW.UnEscapeURL(BadOrksSave).Replace(@"\/", @"/").Replace(@"\", "\"");
        DeathOrksSave = WWW.UnEscapeURL(DeathOrksSave).Replace(@"\/", @"/").Replace(@"\", "\"");
        ImpgGSave = WWW.UnEscapeURL(ImpgGSave).Replace(@"\/", @"/").Replace(@"\", "\"");



        MultiplayerPlayerData daData = Game.Instance.fileController.MultiplayerProfileFromFaction("DarkAngels");
        MultiplayerPlayerData oData = Game.Instance.fileController.MultiplayerProfileFromFaction("Orks");
        MultiplayerPlayerData BOData = Game.Instance.fileController.MultiplayerProfileFromFaction("BadOrks");
        MultiplayerPlayerData DOData = Game.Instance.fileController.MultiplayerProfileFromFaction("DeathOrks");
        MultiplayerPlayerData impGData = Game.Instance.fileController.MultiplayerProfileFromFaction("ImpG");
        daData.SetDataFromServer(elo, DarkAngelsWins, DarkAnglesLosses, DarkAnglesSave, currentRound, campaignsFought, DarkAnglesCurrentRoundMatches, username);
        oData.SetDataFromServer(elo, OrksWins, OrksLosses, OrksSave, currentRound, campaignsFought, OrksCurrentRoundMatches, username);
        BOData.SetDataFromServer(elo, OrksWins, OrksLosses, BadOrksSave, currentRound, campaignsFought, OrksCurrentRoundMatches, username);
        DOData.SetDataFromServer(elo, OrksWins, OrksLosses, DeathOrksSave, currentRound, campaignsFought, OrksCurrentRoundMatches, username);
        impGData.SetDataFromServer(elo, ImpGWins, ImpGLosses, ImpgGSave, currentRound, campaignsFought, ImpGCurrentRoundMatches, username);

        if (m_currentRound != currentRound)
        {
            yield return StartCoroutine(InternalGetFactionScores("?round=" + currentRound));
            yield return StartCoroutine(DoRoundChange(currentRound, m_currentRound));
        }

        // attempt to post this now we have an internet connection to try and resolve backlogged data (e.g. if a user plays without a connection)
        foreach( KeyValuePair<String, MultiplayerPlayerData> data in Game.Instance.fileController.m_multiplayerProfiles)
        {
            data.Value.UploadPendingData();
        }

        Game.Instance.fileController.SaveAllMultiplayerSaves(false);

        
        
    }

    // these are duplicate functions to userExists - but distincts from a tracking / bug point of view

    public void PasswordReset(String emailAddress, UserQueryFinished callback)
    {
        StartCoroutine(InternalPasswordReset(emailAddress, callback));
    }

    IEnumerator InternalPasswordReset(String emailAddress, UserQueryFinished callback)
    {
        String urlExtra = "multiplayer/MPRequestsV2.php?task=resetReq&emailAdd=" + WWW.EscapeURL(emailAddress);
        WWW getRequest = new WWW(m_databaseServerAddress + urlExtra);
        yield return getRequest;
        if (getRequest.error != null || getRequest.text.StartsWith("Failed") || getRequest.text.StartsWith("Failed"))
        {
            if (getRequest.error != null)
                DebugOut.LogError("Error: " + getRequest.error + " while attempting to InternalPasswordReset");

            callback.Invoke(false);
        }
        else
        {
            callback.Invoke(true);
        }
    }

    // gets faction, name, language and raid version data
    public void GetSettingsVersions()
    {
        StartCoroutine(InternalGetSettingsVersions());
    }

    IEnumerator InternalGetSettingsVersions()
    {
        FactionManager.Instance.StartGettingSettings();

        String urlExtra = "multiplayer/MPRequestsV2.php?task=settings";
        if (!Versions.finalBuild)
        {
            urlExtra += "&DEV=1";
        }
        WWW getRequest = new WWW(m_databaseServerAddress + urlExtra);
        yield return getRequest;
        if (getRequest.error != null)
        {
            DebugOut.LogError("Error: " + getRequest.error + " while attempting to InternalGetMPData");
            Invoke("GetSettingsVersions", 10.0f);
        }
        else // returns all settings data
        {
            HandleRetrievedSettingsData(getRequest.text);
        }
    }

    void HandleRetrievedSettingsData(String data)
    {
        String[] varsArray = StripAndSplitJson(data);

        int factionsVer = int.Parse(varsArray[0].Split(':')[1]);
        m_raidModeModulus = int.Parse(varsArray[1].Split(':')[1]);
        float raidModeEloBoost = float.Parse(varsArray[2].Split(':')[1], CultureInfo.InvariantCulture); 
        float raidModeEloChange = float.Parse(varsArray[3].Split(':')[1], CultureInfo.InvariantCulture); ;
        int textVer = int.Parse(varsArray[4].Split(':')[1]); 
        float friendlyModeEloChange = float.Parse(varsArray[5].Split(':')[1], CultureInfo.InvariantCulture);
        float initialEloScore = float.Parse(varsArray[6].Split(':')[1], CultureInfo.InvariantCulture); 
        bool extendedReinforcements = int.Parse(varsArray[7].Split(':')[1]) > 0;

        FactionManager.Instance.XMLVersionRetrievendFromServer(factionsVer);
        StringDB.Instance.TextVersionRetrievendFromServer(textVer);
        NetworkController.Instance.SetSettinsFromServer(raidModeEloBoost, raidModeEloChange, friendlyModeEloChange, initialEloScore, extendedReinforcements);
    }

    // this responce only happens once, after that we should be up to date an be able to use the internal factions.xml file
    public delegate void GetInitialFactionsXMLFinished(bool success, String data);

    public void GetInitialFactionsXML(GetInitialFactionsXMLFinished callback)
    {
        StartCoroutine(InternalGetInitialFactionsXML(callback));
    }

    IEnumerator InternalGetInitialFactionsXML(GetInitialFactionsXMLFinished callback)
    {
        String urlExtra = "multiplayer/MPRequestsV2.php?task=initialFactions";
        if (!Versions.finalBuild)
        {
            urlExtra += "&DEV=1";
        }
        WWW getRequest = new WWW(m_databaseServerAddress + urlExtra);
        yield return getRequest;
        if (getRequest.error != null)
        {
            DebugOut.LogError("Error: " + getRequest.error + " while attempting to InternalGetInitialFactionsXML");
            callback.Invoke(false, String.Empty);
        }
        else
        {
            String saveData = WWW.UnEscapeURL(StripJson(getRequest.text)).Replace(@"\/", @"/").Replace(@"\", "\"").TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' });
            callback.Invoke(true, saveData);
        }
    }

    // called when the differnt text version number differes from what we have internally
    public delegate void GetGameTextFinished(bool success, String data, String language);
    public void GetGameText(GetGameTextFinished callback, String language)
    {
        StartCoroutine(InternalGetGameText(callback, language));
    }


    IEnumerator InternalGetGameText(GetGameTextFinished callback, String language)
    {
        String urlExtra = "multiplayer/MPRequestsV2.php?task=text&language=" + language;
        if (!Versions.finalBuild)
        {
            urlExtra += "&DEV=1";
        }
        WWW getRequest = new WWW(m_databaseServerAddress + urlExtra);
        yield return getRequest;
        if (getRequest.error != null)
        {
            DebugOut.LogError("Error: " + getRequest.error + " while attempting to InternalGetGameText");
            callback.Invoke(false, String.Empty, language);
        }
        else 
        {
            callback.Invoke(true, getRequest.text.TrimStart(new char[] { '[', '"' }).TrimEnd(new char[] { ']', '"' }).Replace(@"\""", "\""), language); // no need to URL unescape this one as its gameText which contains no escape chars
        }
    } 


    // this is used to 1)share data from facebook between systems, and 2) set the username the server stores
    public void SetFacebookDetails(long id, String name)
    {
        StartCoroutine(InternalSetFacebookDetails(id, name));
    }

    IEnumerator InternalSetFacebookDetails(long id, String name)
    {
        while (m_userID == 0)
        {
            DebugOut.AssertErr(false, "Tried to SetFacebookDetails but m_userID has not been set this means our mp data has not yet been set from the network.");
            yield return new WaitForSeconds(10.0f);
        }

        name = WWW.EscapeURL(name);
        String urlExtra = "multiplayer/MPRequestsV2.php?task=regFB&user_id=" + m_userID + "&id=" + id + "&name=" + WWW.EscapeURL(name);
        WWW getRequest = new WWW(m_databaseServerAddress + urlExtra);
        yield return getRequest;
        if (getRequest.error != null)
        {
            DebugOut.LogError("Error: " + getRequest.error + " while attempting to InternalSetFacebookDetails");
        }
        else
        {
            foreach (KeyValuePair<String, MultiplayerPlayerData> data in Game.Instance.fileController.m_multiplayerProfiles)
            {
                data.Value.SetFacebookName(name.Replace("+", " "));
            }
            Game.Instance.fileController.SaveAllMultiplayerSaves(true);
        }
    }

    // dlc list will be stored / validated on the server , then server sends whole new list back which should replace the local one
    public void AddDLC(String dlc)
    {
        StartCoroutine(InternalAddDLC(dlc));
    }

    IEnumerator InternalAddDLC(String dlc)
    {
        while (m_userID == 0)
        {
            yield return new WaitForSeconds(10.0f);
        }

        dlc = WWW.EscapeURL(dlc);
        String urlExtra = "multiplayer/MPRequestsV2.php?task=DLC&user_id=" + m_userID + "&dlc=" + dlc;
        WWW getRequest = new WWW(m_databaseServerAddress + urlExtra);
        yield return getRequest;
        if (getRequest.error != null || getRequest.text.StartsWith("\"Failed") || getRequest.text.StartsWith("Failed"))
        {
            if (getRequest.error != null)
                DebugOut.LogError("Error: " + getRequest.error + " while attempting to InternalAddDLC");
        }
        else
        {
            Game.AquireDLC(getRequest.text, true, false); 
        }
    }



    // called when the user's save changes so we can store it on the server
    public delegate void UpdateMultiplayerSaveFinished(bool success);
    public void UpdateMultiplayerSave(UpdateMultiplayerSaveFinished callback, String faction, String saveString)
    {
        StartCoroutine(InternalUpdateMultiplayerSave(callback, faction, saveString));
    }


    IEnumerator InternalUpdateMultiplayerSave(UpdateMultiplayerSaveFinished callback, String faction, String saveString)
    {
        while (m_userID == 0)
        {
            DebugOut.AssertErr(false, " Tried to UpdateMultiplayerSave but m_userID has not been set this means our mp data has not yet been set from the network.");
            yield return new WaitForSeconds(10.0f);
        }

        saveString = WWW.EscapeURL(saveString);
        String urlExtra = "multiplayer/MPRequestsV2.php?task=updateSave&user_id=" + m_userID + "&faction=" + faction + "&saveSata=" + saveString;
        WWW getRequest = new WWW(m_databaseServerAddress + urlExtra);
        yield return getRequest;
        if (getRequest.error != null)
        {
            DebugOut.LogError("Error: " + getRequest.error + " while attempting to InternalUpdateMultiplayerSave");
            callback.Invoke(false);
        }
        else
        {
            callback.Invoke(true);
        }
    }

    // this returns the raid mode battle for the user to fight - it is not saved to the server and doesn't modify any of the user data - so we don't need to check if they're logged in or not
    public delegate void GetRaidModeDataFinished(bool success, String data);
    public void GetRaidModeData(GetRaidModeDataFinished callback, String factionID, float eloScore)
    {
        CachedRaidData = String.Empty;
        // only one in 10 use this feature
        int lastChar = int.Parse(Network.player.ipAddress.Substring(Network.player.ipAddress.Length - 1, 1));
        if (lastChar % m_raidModeModulus != 0) // modulus made dynamic by server
        {
            callback.Invoke(false, String.Empty);
            return;
        }


        StartCoroutine(InternalGetRaidModeData(callback, factionID, eloScore));
    }

    IEnumerator InternalGetRaidModeData(GetRaidModeDataFinished callback, String factionID, float eloScore)
    {
        if (m_userID == 0)
        {
            DebugOut.AssertErr(false, "Tried to GetRaidModeData but m_userID has not been set this means our mp data has not yet been set from the network.");
            callback.Invoke(false, String.Empty);
            yield break;
        }

        
        String urlExtra = "multiplayer/MPRequestsV2.php?task=getRaidData&faction=" + factionID + "&rating=" + eloScore.ToString(CultureInfo.InvariantCulture);
        WWW getRequest = new WWW(m_databaseServerAddress + urlExtra);
        yield return getRequest;
        if (getRequest.error != null)
        {
            DebugOut.LogError("Error: " + getRequest.error + " while attempting to InternalGetRaidModeData");
            callback.Invoke(false, String.Empty);
        }
        else
        {
            CachedRaidData = WWW.UnEscapeURL(StripJson(getRequest.text)).Replace(@"\/", @"/").Replace(@"\", "\"");
            callback.Invoke(true, CachedRaidData); 
        }
    }

    //this is the method called which updates the database once a match has been finished // we no longer need to confirm this as we tell it immediatley and upload the data again once we log back in if it fails
    public delegate void UpdateStatsPostMatchFinished(bool success, bool raid, float newELO, bool win);

    public void UpdateStatsPostMatch(UpdateStatsPostMatchFinished callback, bool raid, float newELO, String factionID, bool win) 
    {
        StartCoroutine(InternalUpdateStatsPostMatch(callback, raid, newELO, factionID, win));
    }

    IEnumerator InternalUpdateStatsPostMatch(UpdateStatsPostMatchFinished callback, bool raid, float newELO, String factionID, bool win) 
    {
        while (m_userID == 0)
        {
            DebugOut.AssertErr(false, "Tried to InternalUpdateStatsPostMatch but m_userID has not been set this means our mp data has not yet been set from the network.");
            yield return new WaitForSeconds(10.0f);
        }


        yield return StartCoroutine(InternalGetFactionScores(String.Empty)); // we should have all the current round data available to us always incase a user wins a round while playing this round - 
        int userRoundNum = Game.Instance.fileController.currentMultiplayerProfile.GetCurrentRound();
        if (m_currentRound != userRoundNum)
        {
            if (!m_roundFactionwinners.ContainsKey(userRoundNum))
                yield return StartCoroutine(InternalGetFactionScores("?round=" + userRoundNum));

            yield return StartCoroutine(DoRoundChange(userRoundNum, m_currentRound));
        }

        String urlExtra = "&user_id=" + m_userID + "&rating=" + newELO.ToString(CultureInfo.InvariantCulture) + "&faction=" + factionID + "&win=" + win.ToString();
        if (raid)
            urlExtra = "multiplayer/MPRequestsV2.php?task=completedRaidMatch" + urlExtra;
        else
            urlExtra = "multiplayer/MPRequestsV2.php?task=completedFullMatch" + urlExtra;
            

        WWW getRequest = new WWW(m_databaseServerAddress + urlExtra);
        yield return getRequest;
        if (getRequest.error != null)
        {
            DebugOut.LogError("Error: " + getRequest.error + " while attempting to InternalUpdateStatsPostMatch");
            callback.Invoke(false, raid, newELO, win);
        }
        else
        {
            callback.Invoke(true, raid, newELO, win);
        }
    }

    // called when a user logs in and both the server round number differers, and then called once the historical data has been retrieved (which we do as part of the login method)
    IEnumerator DoRoundChange(int userCurrentRound, int serverRound)
    {
        if (serverRound == -1 || userCurrentRound == serverRound) // server returned error or user is upto date, this data only comes when a user logs in, so we'll get another chance to update and check this as new data come from the server but new rounds only tyake place every 7 days
        {
            // do nothing
        }
        else
        {
            String mostPlayed = GetMostPlayedFactionId();

            DebugOut.AssertErr(m_roundFactionwinners.ContainsKey(userCurrentRound), "We assume that this data has already been retrieved by this point");

            foreach (KeyValuePair<String, MultiplayerPlayerData> data in Game.Instance.fileController.m_multiplayerProfiles)
            {
                if (data.Value.faction.FactionID == mostPlayed && m_roundFactionwinners.ContainsKey(userCurrentRound) && m_roundFactionwinners[userCurrentRound] == mostPlayed)// by this point we should already have the server data from the last round 
                {
                    data.Value.CampaignComplete(userCurrentRound, serverRound, true);
                }
                else
                {
                    data.Value.CampaignComplete(userCurrentRound, serverRound, false);
                }
            }
            Game.Instance.fileController.SaveAllMultiplayerSaves(true);


            String urlExtra = "multiplayer/MPRequestsV2.php?task=regRoundChange&user_id=" + m_userID + "&currentRound=" + serverRound;
            WWW getRequest = new WWW(m_databaseServerAddress + urlExtra);
            yield return getRequest;
            while (getRequest.error != null)
            {
                DebugOut.LogError("Error: " + getRequest.error + " while attempting to DoRoundChange");
                yield return new WaitForSeconds(10.0f);
                getRequest = new WWW(m_databaseServerAddress + urlExtra);
                yield return getRequest;
                // we will end up doing our round change and the server not knowing, however rounds are 7 days apart so we'll get a chance to mitigate this
            } 
        }        
    }

    /// you can use this yourself - not just in game - since we store the data internally it can be useful to contact the server to find out the faction that all the campaigns are prganised around.
    public String GetMostPlayedFactionId()
    {
        int culminatedNumber = -1;
        int highestNum = -1;
        String mostPlayed = String.Empty;
        foreach (KeyValuePair<String, MultiplayerPlayerData> data in Game.Instance.fileController.m_multiplayerProfiles)
        {
            culminatedNumber = data.Value.GetCampaignTimesPlayedFaction();
            if (culminatedNumber >= highestNum)
            {
                highestNum = culminatedNumber;
                mostPlayed = data.Value.faction.FactionID;
            }
        }

        return mostPlayed;
    }

    // returns the user's current campaign as a string key
    public String GetCurrentCampaign()
    {
        int userRound = m_currentRound;
        if (userRound == -1)
        {
            userRound = Game.Instance.fileController.currentMultiplayerProfile.GetCurrentRound();
        }

        userRound = (userRound % 5) + 1; // part of a list of campaigns
        return StringDB.Get("S_MULTIPLAYER_CAMPAIGN_" + userRound); // order of campaigns is set on the stringdb
    }

    public delegate void CurrentAssetVersionsRetrieved(String assetVersions);

    public void GetCurrentAssetVersions(CurrentAssetVersionsRetrieved onComplete)
    {
        StartCoroutine(InternalGetCurrentAssetVersions(onComplete));
    }

    IEnumerator InternalGetCurrentAssetVersions(CurrentAssetVersionsRetrieved onComplete)
    { 
        String platform = Versions.PLATFORM_STRING;

        WWW getRequest = new WWW(m_databaseServerAddress + m_assetRevsAddress + "?platform=" + platform);
        yield return getRequest;
        if (getRequest.error != null)
        {
            DebugOut.LogError("Error: " + getRequest.error + " while attempting to CurrentAssetVersionsRetrieved");
        }
        onComplete(getRequest.text);

    }


    public delegate void PacksForVersionRetrieved(String assetsString, String assetVersion);

    public void GetAssetPacksForVersion(PacksForVersionRetrieved onComplete,  String assetRev)
    {
        StartCoroutine(InternalGetAssetPacksForVersion(onComplete, assetRev));
    }

    IEnumerator InternalGetAssetPacksForVersion(PacksForVersionRetrieved onComplete, String assetRev)
    {
#if UNITY_ANDROID
        String platform = "Android";
#elif UNITY_IOS
        String platform = "iOS";
#else
        String platform = "Debug";
#endif


        WWW getRequest = new WWW(m_databaseServerAddress + m_assetRevsAddress + "?platform=" + platform + "&assetRev=" + assetRev);
        yield return getRequest;
        if (getRequest.error != null)
        {
            DebugOut.LogError("Error: " + getRequest.error + " while attempting to InternalGetAssetPacksForVersion");
        }
        onComplete(getRequest.text, assetRev);

    }
}
