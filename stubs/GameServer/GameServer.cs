// Stand-in for the game's web server (the studio's server that ServerComms and PackMan talk to): a small local
// HTTP server answering the same requests, in the formats ServerComms' parsers read. It keeps what it is sent
// in memory (users, their saves, DLC and stats, the faction war scores per round), hands out the game data in
// its data folder (InitialFactions.xml, Strings.xml) and the asset packs listed in AssetPacks.xml, whose
// bundles are filler bytes of the listed size.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

public class GameServer
{
    // The server's settings, in the order ServerComms.HandleRetrievedSettingsData reads them around the two
    // versions: the raid mode modulus (one player in x gets raid data; 1: any player), then the four values it hands to
    // NetworkController.SetSettinsFromServer (Elo search range, game search time out in seconds, heartbeat
    // repeat time and time out in seconds) and whether matchmaking is on.
    private const int RAID_MODULUS = 1;
    private const float ELO_SEARCH_RANGE = 20.0f;
    private const float GAME_SEARCH_TIMEOUT = 30.0f;
    private const float HEARTBEAT_REPEAT_TIME = 3.0f;
    private const float HEARTBEAT_TIME_OUT = 10.0f;
    private const int MATCHMAKING = 1;

    // A new user's rating, as MultiplayerPlayerData starts it.
    private const float INITIAL_ELO = 1000.0f;

    private class User
    {
        public uint m_id;
        public string m_email;
        public string m_passwordHash;
        public string m_username;
        public long m_facebookID;
        public bool m_resetRequested;
        public float m_elo = INITIAL_ELO;
        public int m_round;
        public int m_campaignsFought;
        public List<string> m_dlc = new List<string>();
        public Dictionary<string, string> m_saves = new Dictionary<string, string>();
        public Dictionary<string, int> m_wins = new Dictionary<string, int>();
        public Dictionary<string, int> m_losses = new Dictionary<string, int>();
        public Dictionary<string, int> m_roundMatches = new Dictionary<string, int>();
    }

    private HttpListener m_listener;
    private Thread m_thread;
    private string m_dataFolder;
    private XmlDocument m_assetPacks = new XmlDocument();

    private List<User> m_users = new List<User>();
    private int m_round = 1;
    private Dictionary<int, SortedDictionary<int, int>> m_roundScores = new Dictionary<int, SortedDictionary<int, int>>();

    public string Url { get; private set; }

    public static void Main(string[] args)
    {
        GameServer server = Start(int.Parse(args[0]));
        Console.WriteLine("Game server at " + server.Url);
        server.m_thread.Join();
    }

    // Listens on http://127.0.0.1:<port>/, answering on a background thread. The data folder holds
    // InitialFactions.xml and Strings.xml (default: Resources next to this assembly).
    public static GameServer Start(int port, string dataFolder = null)
    {
        string assemblyFolder = Path.GetDirectoryName(typeof(GameServer).Assembly.Location);

        GameServer server = new GameServer();
        server.m_dataFolder = dataFolder ?? Path.Combine(assemblyFolder, "Resources");
        server.m_assetPacks.Load(Path.Combine(assemblyFolder, "AssetPacks.xml"));
        server.Url = "http://127.0.0.1:" + port + "/";
        server.m_listener = new HttpListener();
        server.m_listener.Prefixes.Add(server.Url);
        server.m_listener.Start();
        server.m_thread = new Thread(server.Serve);
        server.m_thread.IsBackground = true;
        server.m_thread.Start();
        return server;
    }

    public void Stop()
    {
        m_listener.Close();
        m_thread.Join();
    }

    private void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = m_listener.GetContext();
            }
            catch (Exception)
            {
                return; // closed by Stop
            }

            int status = 200;
            byte[] body;
            try
            {
                body = Answer(context.Request.RawUrl, ref status);
            }
            catch (Exception e)
            {
                status = 500;
                body = Encoding.UTF8.GetBytes("Failed: " + e.Message);
            }

            context.Response.StatusCode = status;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }

    private byte[] Answer(string rawUrl, ref int status)
    {
        int queryStart = rawUrl.IndexOf('?');
        string path = queryStart < 0 ? rawUrl : rawUrl.Substring(0, queryStart);
        Dictionary<string, string> query = new Dictionary<string, string>();
        if (queryStart >= 0)
        {
            foreach (string pair in rawUrl.Substring(queryStart + 1).Split('&'))
            {
                int equals = pair.IndexOf('=');
                if (equals > 0)
                {
                    query[WebUtility.UrlDecode(pair.Substring(0, equals))] = WebUtility.UrlDecode(pair.Substring(equals + 1));
                }
            }
        }

        string answer;
        if (path == "/")
        {
            answer = "OK";
        }
        else if (path == "/ft/ft_post.php")
        {
            answer = PostFactionWin(int.Parse(query["faction_id"]), int.Parse(query["score"]));
        }
        else if (path == "/ft/ft_results.php")
        {
            answer = FactionResults(query.ContainsKey("round") ? int.Parse(query["round"]) : m_round);
        }
        else if (path == "/multiplayer/MPRequestsV2.php")
        {
            answer = MultiplayerRequest(query);
        }
        else if (path == "/settings/LiveRevs.php")
        {
            answer = LiveRevs(query.ContainsKey("assetRev") ? query["assetRev"] : null);
        }
        else if (path.StartsWith("/packs/"))
        {
            byte[] bundle = Bundle(path.Substring("/packs/".Length));
            if (bundle != null)
            {
                return bundle;
            }
            answer = null;
        }
        else
        {
            answer = null;
        }

        if (answer == null)
        {
            status = 404;
            answer = "Failed: not found";
        }
        return Encoding.UTF8.GetBytes(answer);
    }

    #region Faction war

    // A match result adds its score to the faction's score for the current round.
    private string PostFactionWin(int factionID, int score)
    {
        SortedDictionary<int, int> scores;
        if (!m_roundScores.TryGetValue(m_round, out scores))
        {
            scores = new SortedDictionary<int, int>();
            m_roundScores[m_round] = scores;
        }
        int total;
        scores.TryGetValue(factionID, out total);
        scores[factionID] = total + score;
        return "OK";
    }

    // {"<faction server ID>":<score>,...,"round":<round>,"error":null}: ServerComms stops reading at "round".
    private string FactionResults(int round)
    {
        StringBuilder answer = new StringBuilder("{");
        SortedDictionary<int, int> scores;
        if (m_roundScores.TryGetValue(round, out scores))
        {
            foreach (KeyValuePair<int, int> score in scores)
            {
                answer.Append("\"" + score.Key + "\":" + score.Value + ",");
            }
        }
        answer.Append("\"round\":" + round + ",\"error\":null}");
        return answer.ToString();
    }

    #endregion

    #region Multiplayer requests

    private string MultiplayerRequest(Dictionary<string, string> query)
    {
        string task;
        query.TryGetValue("task", out task);
        switch (task)
        {
            case "exists":
                User existing = FindUser(query["emailAdd"]);
                return existing != null ? "[{\"id\":" + existing.m_id + "}]" : "Failed: no user with this email";

            case "reg2":
                return Register(query["emailAdd"], query["passHash"], query["uname"]);

            case "login2":
                User user = FindUser(query["emailAdd"]);
                if (user == null)
                {
                    return "Failed: no user with this email";
                }
                if (user.m_passwordHash != query["passHash"])
                {
                    return "Failed: wrong password";
                }
                return LoginAnswer(user);

            case "resetReq":
                User resetUser = FindUser(query["emailAdd"]);
                if (resetUser == null)
                {
                    return "Failed: no user with this email";
                }
                resetUser.m_resetRequested = true;
                return "OK";

            case "settings":
                return SettingsAnswer();

            case "initialFactions":
                string factions = ReadData("InitialFactions.xml");
                return factions == null ? null : "[\"" + WebUtility.UrlEncode(factions) + "\"]";

            case "text":
                string text = ReadData("Strings.xml");
                return text == null ? null : "[\"" + text.Replace("\"", "\\\"") + "\"]";

            case "getRaidData":
                return RaidData(query["faction"], float.Parse(query["rating"], CultureInfo.InvariantCulture));

            case "DLC":
                User dlcUser = UserByID(query["user_id"]);
                if (dlcUser == null)
                {
                    return "Failed: no such user";
                }
                if (!dlcUser.m_dlc.Contains(query["dlc"]))
                {
                    dlcUser.m_dlc.Add(query["dlc"]);
                }
                return string.Join("|", dlcUser.m_dlc.ToArray());

            case "regFB":
                User fbUser = UserByID(query["user_id"]);
                if (fbUser == null)
                {
                    return "Failed: no such user";
                }
                fbUser.m_facebookID = long.Parse(query["id"]);
                fbUser.m_username = query["name"];
                return "OK";

            case "updateSave":
                User saveUser = UserByID(query["user_id"]);
                if (saveUser == null)
                {
                    return "Failed: no such user";
                }
                saveUser.m_saves[query["faction"]] = query["saveSata"];
                return "OK";

            case "completedFullMatch":
            case "completedRaidMatch":
                User player = UserByID(query["user_id"]);
                if (player == null)
                {
                    return "Failed: no such user";
                }
                string faction = query["faction"];
                player.m_elo = float.Parse(query["rating"], CultureInfo.InvariantCulture);
                Add(bool.Parse(query["win"]) ? player.m_wins : player.m_losses, faction);
                Add(player.m_roundMatches, faction);
                return "OK";

            case "regRoundChange":
                User roundUser = UserByID(query["user_id"]);
                if (roundUser == null)
                {
                    return "Failed: no such user";
                }
                roundUser.m_round = int.Parse(query["currentRound"]);
                roundUser.m_campaignsFought++;
                roundUser.m_roundMatches.Clear();
                return "OK";
        }
        return "Failed: unknown task " + task;
    }

    private string Register(string email, string passwordHash, string username)
    {
        if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(passwordHash) || string.IsNullOrEmpty(username))
        {
            return "Failed: missing details";
        }
        if (FindUser(email) != null)
        {
            return "Failed: email already registered";
        }
        foreach (User other in m_users)
        {
            if (other.m_username == username)
            {
                return "Failed: username taken";
            }
        }

        User user = new User();
        user.m_id = (uint)m_users.Count + 1;
        user.m_email = email;
        user.m_passwordHash = passwordHash;
        user.m_username = username;
        user.m_round = m_round;
        m_users.Add(user);
        return LoginAnswer(user);
    }

    // The user's data, then the settings, then the current round, as ServerComms.ProcessLogInData splits them:
    // [{user}][{settings}]{"round":N}. Saves are URL escaped so that they hold no JSON separators.
    private string LoginAnswer(User user)
    {
        string[] fields =
        {
            "\"id\":" + user.m_id,
            "\"elo\":" + user.m_elo.ToString(CultureInfo.InvariantCulture),
            "\"DarkAngelsWins\":" + Count(user.m_wins, "DarkAngels"),
            "\"DarkAngelsLosses\":" + Count(user.m_losses, "DarkAngels"),
            "\"OrksWins\":" + Count(user.m_wins, "Orks"),
            "\"OrksLosses\":" + Count(user.m_losses, "Orks"),
            "\"DarkAngelsSave\":\"" + Save(user, "DarkAngels") + "\"",
            "\"OrksSave\":\"" + Save(user, "Orks") + "\"",
            "\"currentRound\":" + user.m_round,
            "\"campaignsFought\":" + user.m_campaignsFought,
            "\"DarkAngelsRoundMatches\":" + Count(user.m_roundMatches, "DarkAngels"),
            "\"OrksRoundMatches\":" + Count(user.m_roundMatches, "Orks"),
            "\"username\":\"" + user.m_username + "\"",
            "\"DLC\":\"" + string.Join("|", user.m_dlc.ToArray()) + "\"",
            "\"BadOrksSave\":\"" + Save(user, "BadOrks") + "\"",
            "\"DeathOrksSave\":\"" + Save(user, "DeathOrks") + "\"",
            "\"ImpGSave\":\"" + Save(user, "ImpG") + "\"",
            "\"ImpGWins\":" + Count(user.m_wins, "ImpG"),
            "\"ImpGLosses\":" + Count(user.m_losses, "ImpG"),
            "\"ImpGRoundMatches\":" + Count(user.m_roundMatches, "ImpG"),
        };
        return "[{" + string.Join(",", fields) + "}]" + SettingsAnswer() + "{\"round\":" + m_round + "}";
    }

    private string SettingsAnswer()
    {
        return "[{\"factionsVer\":" + FactionsVersion() +
               ",\"raidModulus\":" + RAID_MODULUS +
               ",\"eloSearchRange\":" + ELO_SEARCH_RANGE.ToString(CultureInfo.InvariantCulture) +
               ",\"gameSearchTimeout\":" + GAME_SEARCH_TIMEOUT.ToString(CultureInfo.InvariantCulture) +
               ",\"textVer\":" + TextVersion() +
               ",\"heartbeatRepeatTime\":" + HEARTBEAT_REPEAT_TIME.ToString(CultureInfo.InvariantCulture) +
               ",\"heartbeatTimeOut\":" + HEARTBEAT_TIME_OUT.ToString(CultureInfo.InvariantCulture) +
               ",\"matchmaking\":" + MATCHMAKING + "}]";
    }

    // An opponent for a raid: the save another faction's player uploaded, of the player whose rating is
    // nearest; "" when none was uploaded.
    private string RaidData(string faction, float rating)
    {
        Dictionary<string, string> baseFactions = BaseFactions();
        string playerBase = BaseFaction(baseFactions, faction);
        string best = null;
        float bestDistance = float.MaxValue;
        foreach (User user in m_users)
        {
            foreach (KeyValuePair<string, string> save in user.m_saves)
            {
                float distance = Math.Abs(user.m_elo - rating);
                if (BaseFaction(baseFactions, save.Key) != playerBase && distance < bestDistance)
                {
                    best = save.Value;
                    bestDistance = distance;
                }
            }
        }
        return "\"" + (best == null ? string.Empty : WebUtility.UrlEncode(best)) + "\"";
    }

    private User FindUser(string email)
    {
        foreach (User user in m_users)
        {
            if (user.m_email == email)
            {
                return user;
            }
        }
        return null;
    }

    private User UserByID(string id)
    {
        foreach (User user in m_users)
        {
            if (user.m_id.ToString() == id)
            {
                return user;
            }
        }
        return null;
    }

    private static string Save(User user, string faction)
    {
        string save;
        return user.m_saves.TryGetValue(faction, out save) ? WebUtility.UrlEncode(save) : string.Empty;
    }

    private static int Count(Dictionary<string, int> counts, string faction)
    {
        int count;
        counts.TryGetValue(faction, out count);
        return count;
    }

    private static void Add(Dictionary<string, int> counts, string faction)
    {
        counts[faction] = Count(counts, faction) + 1;
    }

    #endregion

    #region Game data

    private string ReadData(string fileName)
    {
        string file = Path.Combine(m_dataFolder, fileName);
        return File.Exists(file) ? File.ReadAllText(file) : null;
    }

    private XmlElement DataRoot(string fileName)
    {
        string text = ReadData(fileName);
        if (text == null)
        {
            return null;
        }
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(text);
        return doc.DocumentElement;
    }

    // <version ID="N"/> under the root, as FactionManager reads it; -1 without the file.
    private int FactionsVersion()
    {
        XmlElement root = DataRoot("InitialFactions.xml");
        XmlElement version = root == null ? null : root.SelectSingleNode("version") as XmlElement;
        int ver = -1;
        if (version != null)
        {
            int.TryParse(version.GetAttribute("ID"), out ver);
        }
        return ver;
    }

    // The root's version attribute, as StringDB reads it; -1 without the file.
    private int TextVersion()
    {
        XmlElement root = DataRoot("Strings.xml");
        int ver = -1;
        if (root != null)
        {
            int.TryParse(root.GetAttribute("version"), out ver);
        }
        return ver;
    }

    // Each derived faction (factionDetails basedOn) and the faction it is based on.
    private Dictionary<string, string> BaseFactions()
    {
        Dictionary<string, string> baseFactions = new Dictionary<string, string>();
        XmlElement root = DataRoot("InitialFactions.xml");
        if (root != null)
        {
            foreach (XmlElement faction in root.SelectNodes("faction"))
            {
                XmlElement details = faction.SelectSingleNode("factionDetails") as XmlElement;
                if (details != null && details.GetAttribute("basedOn") != string.Empty)
                {
                    baseFactions[faction.GetAttribute("ID")] = details.GetAttribute("basedOn");
                }
            }
        }
        return baseFactions;
    }

    private static string BaseFaction(Dictionary<string, string> baseFactions, string faction)
    {
        string baseFaction;
        return baseFactions.TryGetValue(faction, out baseFaction) ? baseFaction : faction;
    }

    #endregion

    #region Asset packs

    // Without assetRev: the live revisions, comma separated. With it: that revision's pack list, each bundle
    // with the URL it is served at.
    private string LiveRevs(string assetRev)
    {
        XmlElement packs = m_assetPacks.DocumentElement;
        if (assetRev == null)
        {
            return packs.GetAttribute("rev");
        }
        if (assetRev != packs.GetAttribute("rev"))
        {
            return null;
        }

        XmlElement answer = (XmlElement)packs.CloneNode(true);
        foreach (XmlElement pack in answer.SelectNodes("pack"))
        {
            foreach (XmlElement bundle in pack.SelectNodes("bundle"))
            {
                bundle.SetAttribute("url", Url + "packs/" + pack.GetAttribute("name") + "/" + bundle.GetAttribute("name"));
            }
        }
        return answer.OuterXml;
    }

    // packs/<pack>/<bundle>: the bundle's size in filler bytes.
    private byte[] Bundle(string packAndBundle)
    {
        string[] names = packAndBundle.Split('/');
        if (names.Length != 2)
        {
            return null;
        }
        foreach (XmlElement pack in m_assetPacks.DocumentElement.SelectNodes("pack"))
        {
            foreach (XmlElement bundle in pack.SelectNodes("bundle"))
            {
                if (pack.GetAttribute("name") == names[0] && bundle.GetAttribute("name") == names[1])
                {
                    byte[] filler = Encoding.ASCII.GetBytes(names[1] + "\n");
                    byte[] bytes = new byte[long.Parse(bundle.GetAttribute("size"))];
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        bytes[i] = filler[i % filler.Length];
                    }
                    return bytes;
                }
            }
        }
        return null;
    }

    #endregion
}
