/*
 * Holds the game's localised text in one lazily created instance. The constructor loads the
 * bundled resource, then replaces it with the saved copy if that copy has a higher version
 * attribute. When the server reports a newer text version, the text for the system language is
 * fetched, stored encrypted and parsed. Each Parse replaces the whole table and the current
 * version, so the latest load wins.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// The game's text, looked up by string ID. Read from the text asset Resources/Strings, or from the newer
/// copy the server sent (kept encrypted in persistentDataPath), in the form:
///   <strings version="1">
///     <string id="S_OK">OK</string>
///   </strings>
/// An ID it lacks comes back as the ID.
/// </summary>
public class StringDB
{
    private const string RESOURCE_NAME = "Strings";
    private const string SAVED_FILE_NAME = "/Strings.xml";

    private static StringDB m_instance;

    private Dictionary<string, string> m_strings = new Dictionary<string, string>();
    /// <summary>
    /// -1 until a parse runs. A version attribute that is missing or not a number parses as 0, so
    /// even an unversioned saved file beats a missing resource.
    /// </summary>
    private int m_textVersion = -1;

    public static StringDB Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new StringDB();
            }
            return m_instance;
        }
    }

    private StringDB()
    {
        TextAsset textAsset = Resources.Load(RESOURCE_NAME) as TextAsset;
        if (textAsset != null)
        {
            Parse(FileTools.GetTextWithoutBOM(textAsset));
        }
        else
        {
            DebugOut.LogError("StringDB: text asset " + RESOURCE_NAME + " not found");
        }

        string savedFilename = Application.persistentDataPath + SAVED_FILE_NAME;
        if (File.Exists(savedFilename))
        {
            try
            {
                string saved = SimpleEncryption.DecryptFile(savedFilename);
                // A saved copy is used only when it is strictly newer. With the resource at
                // version 3, a saved version 3 is ignored and a saved version 4 replaces it.
                if (GetVersion(saved) > m_textVersion)
                {
                    Parse(saved);
                }
            }
            catch (XmlException e)
            {
                DebugOut.LogError("StringDB: saved text " + savedFilename + " could not be read: " + e.Message);
            }
        }
    }

    public static string Get(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return id;
        }

        string text;
        if (Instance.m_strings.TryGetValue(id, out text))
        {
            return text;
        }
        return id;
    }

    // The faction's own version of the string (ID_FACTION) when there is one, else the plain string.
    public static string Get(string id, string faction)
    {
        // For id "S_OK" and faction "X" the key is "S_OK_X". Get returns the key itself when it is
        // missing, so a result equal to the key means there is no faction text and the plain ID is
        // looked up instead.
        string factionId = id + "_" + faction;
        string text = Get(factionId);
        if (text != factionId)
        {
            return text;
        }
        return Get(id);
    }

    public void TextVersionRetrievendFromServer(int version)
    {
        if (version > m_textVersion)
        {
            NetworkController.SERVERCOMMS.GetGameText(new ServerComms.GetGameTextFinished(TextRetrieved), Application.systemLanguage.ToString());
        }
    }

    private void TextRetrieved(bool success, string data, string language)
    {
        if (success)
        {
            // The plain text is written first because EncryptFile encrypts the file in place from
            // its current bytes. Parsing comes last, after the file is saved.
            string savedFilename = Application.persistentDataPath + SAVED_FILE_NAME;
            File.WriteAllText(savedFilename, data);
            SimpleEncryption.EncryptFile(savedFilename);
            Parse(data);
        }
    }

    private XmlElement LoadRoot(string xml)
    {
        XmlDocument xmlDoc = new XmlDocument();
        // A null resolver stops the parser from fetching external DTDs or entities that the text
        // refers to.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(xml);
        return xmlDoc.DocumentElement;
    }

    private int GetVersion(string xml)
    {
        int version;
        int.TryParse(LoadRoot(xml).GetAttribute("version"), out version);
        return version;
    }

    private void Parse(string xml)
    {
        XmlElement root = LoadRoot(xml);
        int.TryParse(root.GetAttribute("version"), out m_textVersion);

        m_strings.Clear();
        foreach (XmlElement element in root.SelectNodes("string"))
        {
            m_strings[element.GetAttribute("id")] = element.InnerText;
        }
    }
}
