/*
 * Brings the game's downloadable asset packs onto the device and serves assets from them. Start
 * begins a chain: wait for ServerComms, ask for the live asset revisions, take the highest usable
 * one, and ask for its pack list. One AssetPack component is built per pack, and missing bundles
 * are then downloaded pack by pack. The public gate and loading methods read the pack list and
 * pack states that this chain fills in. They treat only READY packs as usable and fall back to
 * Resources otherwise. m_useFinalAssets switches the pack lookup off for loading.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

/* The pack manager: lives in the boot scene. Asks the game server which asset revision is live and
 * which packs it is made of, checks each pack on disk, downloads the bundles that are missing, and then
 * loads assets and level bundles out of the packs (or, with the final assets off, from Resources).
 *
 * Server replies (through ServerComms):
 *   GetCurrentAssetVersions  -> the live asset revisions, comma separated ("10547,10612")
 *   GetAssetPacksForVersion  -> <packs folder="10547_1">
 *                                 <pack name="Battlefield">
 *                                   <bundle name="levels" size="1234" level="true" url="http://.../levels">
 *                                     <file>scene_battlefield.unity</file> ...
 *                                   </bundle> ...
 *                                 </pack> ...
 *                               </packs>
 *   (size in bytes, as the file is on disk; level bundles first in their pack)
 */
public class PackMan : MonoBehaviour
{
    public static bool DEBUG = false;

    public static PackMan Instance { get; private set; }

    public enum AssetType
    {
        AT_IN_GAME_FULL = 0,
    };

    public class PackDetails
    {
        public string Version;
        public string VersionFolder;
    }

    /// <summary>
    /// Filled once, in server order, by OnPacksRetrieved. That order decides which pack wins when
    /// several hold the same asset or level.
    /// </summary>
    private List<AssetPack> m_packs = new List<AssetPack>();
    /// <summary>
    /// Download address of each bundle, kept here because SolrotoBundle is built without it.
    /// DownloadPacks looks it up by the same bundle object.
    /// </summary>
    private Dictionary<AssetPack.SolrotoBundle, string> m_bundleURLs = new Dictionary<AssetPack.SolrotoBundle, string>();
    /// <summary>
    /// Stays false until the pack list is parsed, so the gates stay closed while m_packs is still
    /// empty.
    /// </summary>
    private bool m_packListReceived = false;
    private bool m_useFinalAssets = true;

    /// <summary>
    /// Keeps one instance across scene loads: a second PackMan destroys its whole GameObject at
    /// once, and the first stays in Instance.
    /// </summary>
    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        StartCoroutine(RequestPackList());
    }

    private void Log(string message)
    {
        if (DEBUG)
        {
            DebugOut.Log("[PackMan] " + message);
        }
    }

    #region Pack list and download

    /// <summary>
    /// Polls once per frame until NetworkController has made SERVERCOMMS, then sends the first
    /// request; the rest of the chain runs from the server callbacks.
    /// </summary>
    private IEnumerator RequestPackList()
    {
        // ServerComms is made by the NetworkController on its start
        while (NetworkController.SERVERCOMMS == null)
        {
            yield return null;
        }

        NetworkController.SERVERCOMMS.GetCurrentAssetVersions(OnAssetVersionsRetrieved);
    }

    /// <summary>
    /// Picks the highest entry that parses as a number and is at least
    /// Versions.MINIMUM_ASSET_REVISION. From "10547,10612", with both at or above the minimum,
    /// 10612 is chosen; entries that aren't numbers are skipped. If none is usable the chain stops
    /// here: no packs are made and the gates stay closed.
    /// </summary>
    private void OnAssetVersionsRetrieved(string assetVersions)
    {
        int assetRev = -1;
        if (!string.IsNullOrEmpty(assetVersions))
        {
            foreach (string entry in assetVersions.Split(','))
            {
                int rev;
                if (int.TryParse(entry.Trim(), out rev) && rev >= Versions.MINIMUM_ASSET_REVISION && rev > assetRev)
                {
                    assetRev = rev;
                }
            }
        }

        if (assetRev == -1)
        {
            DebugOut.LogError("PackMan: the server names no asset revision this build can use (" + assetVersions + ")");
            return;
        }

        Log("Asset revision " + assetRev);
        NetworkController.SERVERCOMMS.GetAssetPacksForVersion(OnPacksRetrieved, assetRev.ToString());
    }

    /// <summary>
    /// An unreadable list stops the chain with an error and leaves m_packListReceived false.
    /// </summary>
    private void OnPacksRetrieved(string assetsString, string assetVersion)
    {
        XmlDocument doc = new XmlDocument();
        try
        {
            doc.LoadXml(assetsString);
        }
        catch (XmlException e)
        {
            DebugOut.LogError("PackMan: could not read the pack list for asset revision " + assetVersion + ": " + e.Message);
            return;
        }

        XmlElement root = doc.DocumentElement;

        // One PackDetails is shared by all packs of this list. Without a folder attribute they all
        // use Versions.DEFAULT_ASSET_VERSION as their folder.
        PackDetails details = new PackDetails();
        details.Version = assetVersion;
        details.VersionFolder = root.HasAttribute("folder") ? root.GetAttribute("folder") : Versions.DEFAULT_ASSET_VERSION;

        foreach (XmlElement packNode in root.SelectNodes("pack"))
        {
            AssetPack pack = gameObject.AddComponent<AssetPack>();
            pack.Create(packNode.GetAttribute("name"));
            pack.SetVersionDetails(details);

            foreach (XmlElement bundleNode in packNode.SelectNodes("bundle"))
            {
                List<string> files = new List<string>();
                foreach (XmlNode fileNode in bundleNode.SelectNodes("file"))
                {
                    files.Add(fileNode.InnerText);
                }

                // A bundle is a level bundle only when its level attribute is exactly "true". The
                // size is the byte length that DownloadPacks compares the file on disk against.
                AssetPack.SolrotoBundle bundle = new AssetPack.SolrotoBundle(bundleNode.GetAttribute("name"),
                                                                             long.Parse(bundleNode.GetAttribute("size")),
                                                                             files.ToArray(),
                                                                             bundleNode.GetAttribute("level") == "true");
                pack.m_bundles.Add(bundle);
                m_bundleURLs[bundle] = bundleNode.GetAttribute("url");
            }

            m_packs.Add(pack);
        }

        m_packListReceived = true;
        Log(m_packs.Count + " packs in asset version " + details.Version + " (" + details.VersionFolder + ")");

        StartCoroutine(DownloadPacks());
    }

    private string PackFolder(AssetPack pack)
    {
        return Path.Combine(Path.Combine(Application.persistentDataPath, pack.VersionedFolderName), pack.PackName);
    }

    /// <summary>
    /// Works through the packs one after another, and within a pack one bundle at a time. A pack
    /// that passes CheckIntegrity becomes READY with no download. Otherwise a bundle whose file
    /// already exists with exactly the expected size is kept, and the rest are fetched and written
    /// over.
    /// </summary>
    private IEnumerator DownloadPacks()
    {
        foreach (AssetPack pack in m_packs)
        {
            string packFolder = PackFolder(pack);
            if (pack.CheckIntegrity(packFolder))
            {
                pack.m_packState = AssetPack.PackState.READY;
                Log(pack.PackName + " is ready");
                continue;
            }

            pack.m_packState = AssetPack.PackState.DOWNLOADING;
            Directory.CreateDirectory(packFolder);

            foreach (AssetPack.SolrotoBundle bundle in pack.m_bundles)
            {
                string bundleFile = Path.Combine(packFolder, bundle.m_bundleName);
                if (File.Exists(bundleFile) && new FileInfo(bundleFile).Length == bundle.m_bundleFileSize)
                {
                    bundle.m_bundlestate = AssetPack.BundleState.DOWNLOADED;
                    continue;
                }

                Log("Downloading " + pack.PackName + "/" + bundle.m_bundleName);
                WWW request = new WWW(m_bundleURLs[bundle]);
                yield return request;

                // A failed download marks the pack ERROR and skips its remaining bundles. The next
                // pack is still processed, and nothing here retries.
                if (!string.IsNullOrEmpty(request.error))
                {
                    DebugOut.LogError("PackMan: download of " + pack.PackName + "/" + bundle.m_bundleName + " failed: " + request.error);
                    pack.m_packState = AssetPack.PackState.ERROR;
                    break;
                }

                File.WriteAllBytes(bundleFile, request.bytes);
                bundle.m_bundlestate = AssetPack.BundleState.DOWNLOADED;
            }

            if (pack.m_packState != AssetPack.PackState.ERROR)
            {
                // Even when every bundle was written, the pack becomes READY only if
                // CheckIntegrity agrees.
                pack.m_packState = pack.CheckIntegrity(packFolder) ? AssetPack.PackState.READY : AssetPack.PackState.ERROR;
                Log(pack.PackName + " is " + pack.m_packState);
            }
        }
    }

    #endregion

    #region Asset gates

    /// <summary>
    /// True only after the list arrived and every pack is READY, so a list with no packs opens the
    /// gate at once.
    /// </summary>
    public bool AllPacksDownloaded()
    {
        if (!m_packListReceived)
        {
            return false;
        }

        foreach (AssetPack pack in m_packs)
        {
            if (pack.m_packState != AssetPack.PackState.READY)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Any asset type other than AT_IN_GAME_FULL reads as closed.
    /// </summary>
    public bool AssetGateIsOpen(AssetType assetType)
    {
        switch (assetType)
        {
            case AssetType.AT_IN_GAME_FULL:
                return AllPacksDownloaded();
        }
        return false;
    }

    /// <summary>
    /// Sums bundle sizes over every pack in megabytes of 1024*1024 bytes, so a 5,242,880-byte
    /// bundle adds 5.0. A bundle counts as downloaded once its state is anything but UNCONFIRMED.
    /// extracting is true if any pack is UNZIPPING. Before the list arrives both totals stay 0.
    /// </summary>
    public void DowloadMBForAssetGate(AssetType assetType, out float downloadedMB, out float totalNeedMb, out bool extracting)
    {
        const float BYTES_PER_MB = 1024.0f * 1024.0f;

        downloadedMB = 0.0f;
        totalNeedMb = 0.0f;
        extracting = false;

        // AT_IN_GAME_FULL needs every pack
        foreach (AssetPack pack in m_packs)
        {
            if (pack.m_packState == AssetPack.PackState.UNZIPPING)
            {
                extracting = true;
            }

            foreach (AssetPack.SolrotoBundle bundle in pack.m_bundles)
            {
                totalNeedMb += bundle.m_bundleFileSize / BYTES_PER_MB;
                if (bundle.m_bundlestate != AssetPack.BundleState.UNCONFIRMED)
                {
                    downloadedMB += bundle.m_bundleFileSize / BYTES_PER_MB;
                }
            }
        }
    }

    public void ToggleUseFinalAssets()
    {
        m_useFinalAssets = !m_useFinalAssets;
        DebugOut.Log("PackMan: final assets " + (m_useFinalAssets ? "on" : "off"));
    }

    #endregion

    #region Loading

    /// <summary>
    /// Asks the READY packs in list order and returns the first hit. With final assets off, with no
    /// match or with no ready pack, it falls through to Resources.Load, whose result may be null.
    /// </summary>
    public UnityEngine.Object LoadAsset(string assetName)
    {
        if (m_useFinalAssets)
        {
            foreach (AssetPack pack in m_packs)
            {
                if (pack.m_packState == AssetPack.PackState.READY)
                {
                    UnityEngine.Object asset = pack.LoadAssetIfInPack(assetName);
                    if (asset != null)
                    {
                        return asset;
                    }
                }
            }
        }

        Log(assetName + " is in no pack: loading it from Resources");
        return Resources.Load(assetName);
    }

    /// <summary>
    /// Returns true when a READY pack accepted the request, and delivery is then left to that pack.
    /// Otherwise a Resources hit calls loadedDelegate before returning true, and a miss returns
    /// false without calling it.
    /// </summary>
    public bool LoadAssetAsync(string assetName, AssetPack.AssetLoadedDelegate loadedDelegate)
    {
        if (m_useFinalAssets)
        {
            foreach (AssetPack pack in m_packs)
            {
                if (pack.m_packState == AssetPack.PackState.READY && pack.LoadAssetIfInPackAsync(assetName, loadedDelegate))
                {
                    return true;
                }
            }
        }

        UnityEngine.Object asset = Resources.Load(assetName);
        if (asset != null)
        {
            loadedDelegate(asset);
            return true;
        }

        Log(assetName + " is in no pack and not in Resources");
        return false;
    }

    /// <summary>
    /// Does nothing with final assets off. Otherwise the search ends at the first READY pack whose
    /// LoadBundleForLevel succeeds.
    /// </summary>
    public void PreloadLevel(string levelName)
    {
        if (!m_useFinalAssets)
        {
            return;
        }

        foreach (AssetPack pack in m_packs)
        {
            if (pack.m_packState == AssetPack.PackState.READY && pack.LoadBundleForLevel(levelName))
            {
                Log("Level bundle " + levelName + " loaded from " + pack.PackName);
                return;
            }
        }
    }

    /// <summary>
    /// Unlike the loading methods, this ignores pack state and the final-assets switch, so a level
    /// bundle loaded earlier can still be unloaded after either has changed.
    /// </summary>
    public void UnloadLevel(string levelName)
    {
        foreach (AssetPack pack in m_packs)
        {
            if (pack.UnloadBundleForLevel(levelName))
            {
                Log("Level bundle " + levelName + " unloaded");
                return;
            }
        }
    }

    #endregion
}
