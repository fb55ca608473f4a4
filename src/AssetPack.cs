/*
 * Holds the list of asset bundles in one downloaded pack and loads assets from those bundle files
 * on disk. Create and SetVersionDetails set the pack name and version folder, and m_bundles must
 * already list the bundles before CheckIntegrity or any load runs. An asset is found by its bare
 * file name in each bundle's file table, then loaded from
 * persistentDataPath/VersionedFolderName/PackName/bundleName, either at once or through a queue
 * that a coroutine serves one request at a time. Both load paths share one open non-level bundle,
 * while level bundles are held separately and keyed by level name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;

[Serializable]
public class AssetPack : MonoBehaviour
{
    /// <summary>
    /// Serialized while private, so Unity stores the name and PackName's setter can stay private.
    /// </summary>
    [SerializeField]
    private string m_packName;

	/// <summary>
	/// Searched in list order, so if two bundles list the same asset name, the first one wins.
	/// </summary>
	public List<SolrotoBundle> m_bundles;

    public enum PackState
    {
        UNCONFIRMED = 0,
        DOWNLOADING,
        UNZIPPING,
        ERROR,
        READY,
    };

    /// <summary>
    /// Queue of pending async loads; index 0 is the request the running coroutine is serving, and a
    /// non-empty queue means a coroutine is in flight.
    /// </summary>
    private List<AssetRequest> m_assetRequests = new List<AssetRequest>();


    public PackState m_packState;
    /// <summary>
    /// The only open non-level bundle; its name is overwritten with the bundle name, so each load
    /// can tell whether it must switch bundles.
    /// </summary>
    private AssetBundle m_currentlyLoadedBundle;
    /// <summary>
    /// Open level bundles, each renamed to its level name so that LoadBundleForLevel and
    /// UnloadBundleForLevel can find it.
    /// </summary>
    private List<AssetBundle> m_loadedLevelBundles = new List<AssetBundle>();

    private string m_dataPath;

    public enum BundleState
    {
        UNCONFIRMED = 0,
        DOWNLOADED,
        LOADED
    };

    [System.Serializable]
    public class SolrotoBundle
    {
        public string m_bundleName;
        public int m_bundleFileSize;
        public string[] m_fileTable;
        public BundleState m_bundlestate;
        public bool m_levelBundle;

        /// <summary>
        /// The long size is narrowed to int, and CheckIntegrity compares each file's length against
        /// this int.
        /// </summary>
        public SolrotoBundle(string name, long size, string[] files, bool levelBundle)
        {
            this.m_bundleName = name;
            this.m_bundleFileSize = (int)size;
            this.m_fileTable = files;
            this.m_bundlestate = BundleState.UNCONFIRMED;
            this.m_levelBundle = levelBundle;
        }
    }

    public AssetPack()
    {
        // Root folder for every bundle path this class builds.
        m_dataPath = Application.persistentDataPath;
    }

    public string PackName
    {
        get { return m_packName; }
        private set { m_packName = value; }
    }

    public string Version { get; private set; }
    public string VersionedFolderName { get; private set; }

    public void Create(string packName)
    {
        this.PackName = packName;
        // The bundle list is replaced with an empty one, so bundles must be added after Create.
        m_bundles = new List<SolrotoBundle>();

        m_packState = PackState.UNCONFIRMED;
    }

    public void SetVersionDetails(PackMan.PackDetails details)
    {
        // This becomes the middle part of every bundle path, between persistentDataPath and the
        // pack name.
        this.VersionedFolderName = details.VersionFolder;
        this.Version = details.Version;
    }

    // Check if is ready on disk
    // Assume manifest is loaded
    public bool CheckIntegrity(string packFolder) // Pack folder should include the pack name
    {
        // Each bundle that matches is marked DOWNLOADED as the loop goes, so after a failure the
        // earlier bundles stay marked. An empty bundle list returns true.
        foreach (SolrotoBundle bundle in m_bundles)
        {
            // Check file by file, return false on the first one that fails
            string bundlefilename = Path.Combine(packFolder, bundle.m_bundleName);
            if (File.Exists(bundlefilename))
            {
                FileInfo info = new FileInfo(bundlefilename);
                if (info.Length == bundle.m_bundleFileSize)
                {
                    bundle.m_bundlestate = BundleState.DOWNLOADED;
                }
                else
                {
                    DebugOut.LogError(bundle.m_bundleName + " bundle in pack " + this.VersionedFolderName + "/" + this.PackName + " doesn't have the right size - triggering re-download of pack - expected: " + bundle.m_bundleFileSize + " is actually: " + info.Length);
                    return false;
                }

            }
            else
            {
                DebugOut.LogError(bundle.m_bundleName + " bundle in pack " + this.VersionedFolderName + "/" + this.PackName + " is missing - triggering re-download of pack");
                return false;
            }
        }
        return true;
    }
    public delegate void AssetLoadedDelegate(UnityEngine.Object loadedObj);
    // returns the asset, or null if the asset wasn't in this pack or its assetbundles
    public UnityEngine.Object LoadAssetIfInPack(string assetName)
    {
        // The out argument replaces assetName with the full file-table entry, so a request for
        // "Tank" loads an entry such as "Models/Tank.prefab".
        SolrotoBundle solrotoBundle = GetSolrotoBundleForAsset(assetName, false, out assetName);
        if (solrotoBundle != null)
        {
            string versionedFolderFullName = System.IO.Path.Combine(m_dataPath, VersionedFolderName);
            string packFolder = System.IO.Path.Combine(versionedFolderFullName, PackName);
            string indexPackFullName = System.IO.Path.Combine(packFolder, solrotoBundle.m_bundleName);
            // The bundle is reopened only when a different one is needed. Unload(false) keeps
            // objects already loaded from the old bundle alive.
            if (m_currentlyLoadedBundle == null || m_currentlyLoadedBundle.name != solrotoBundle.m_bundleName)
            {
                if (m_currentlyLoadedBundle != null)
                {
                    m_currentlyLoadedBundle.Unload(false);
                    GameObject.Destroy(m_currentlyLoadedBundle);
                    m_currentlyLoadedBundle = null;
                }
                m_currentlyLoadedBundle = AssetBundle.CreateFromFile(indexPackFullName);
                m_currentlyLoadedBundle.name = solrotoBundle.m_bundleName; // for ease of use later
            }

            return m_currentlyLoadedBundle.Load(assetName);
        }
        return null;
    }

    public bool LoadAssetIfInPackAsync(string assetName, AssetLoadedDelegate loadedDelegate)
    {
        SolrotoBundle solrotoBundle = GetSolrotoBundleForAsset(assetName, false, out assetName);
        if (solrotoBundle != null)
        {
            // The new request goes right after the first queued request for the same bundle, so
            // requests for one bundle run together. Example: the queue [A(b1), B(b2)] plus C(b1)
            // becomes [A, C, B], because nIndex is 1 when A matches.
            int nIndex = 0;
            bool bAddToEnd = true;
            foreach(AssetRequest request in m_assetRequests)
            {
                ++nIndex;
                if (request.BundleName == solrotoBundle.m_bundleName)
                {
                    m_assetRequests.Insert(nIndex, new AssetRequest(assetName, loadedDelegate, solrotoBundle.m_bundleName));
                    bAddToEnd = false;
                    break;
                }
            }
            if (bAddToEnd)
            {
                m_assetRequests.Add(new AssetRequest(assetName, loadedDelegate, solrotoBundle.m_bundleName));
            }
            // A count of 1 means the queue was empty before this add, so a coroutine is started.
            // Otherwise the running coroutine reaches this request when the queue gets to it.
            if (m_assetRequests.Count == 1)
            {
                this.StartCoroutine(LoadAssetAsync(assetName, solrotoBundle.m_bundleName, loadedDelegate));
            }
            return true;
        }
        return false;
    }

    private class AssetRequest
    {
        public AssetRequest(string assetName, AssetLoadedDelegate loadedDelegate, string bundleName)
        {
            DebugOut.Assert(loadedDelegate != null);
            this.AssetName = assetName;
            this.m_completeDeleGate = loadedDelegate;
            this.BundleName = bundleName;
        }
        public string AssetName { get; private set; }
        public string BundleName { get; private set; }

        public AssetLoadedDelegate m_completeDeleGate;
    }

    /// <summary>
    /// Serves the request at the head of the queue. It uses the same bundle switching as
    /// LoadAssetIfInPack, then loads asynchronously.
    /// </summary>
    private IEnumerator LoadAssetAsync(string assetName, string bundleName, AssetLoadedDelegate loadedDelegate)
    {
        SolrotoBundle solrotoBundle = GetSolrotoBundleByName(bundleName);
        if (solrotoBundle != null)
        {
            string versionedFolderFullName = Path.Combine(m_dataPath, VersionedFolderName);
            string packFolder = Path.Combine(versionedFolderFullName, PackName);
            string indexPackFullName = Path.Combine(packFolder, solrotoBundle.m_bundleName);
            if (m_currentlyLoadedBundle == null || m_currentlyLoadedBundle.name != solrotoBundle.m_bundleName)
            {
                if (m_currentlyLoadedBundle != null)
                {
                    m_currentlyLoadedBundle.Unload(false);
                    GameObject.Destroy(m_currentlyLoadedBundle);
                    m_currentlyLoadedBundle = null;
                }
                m_currentlyLoadedBundle = AssetBundle.CreateFromFile(indexPackFullName);
                m_currentlyLoadedBundle.name = solrotoBundle.m_bundleName; // for ease of use later
            }

            AssetBundleRequest request = m_currentlyLoadedBundle.LoadAsync(assetName, typeof(UnityEngine.Object));
            yield return request;
            // The served head is removed and the next request's coroutine is started before the
            // callback runs. The next request may therefore have switched bundles already, and the
            // delivered asset survives that because of Unload(false).
            m_assetRequests.RemoveAt(0);
            if (m_assetRequests.Count >= 1)
            {
                this.StartCoroutine(LoadAssetAsync(m_assetRequests[0].AssetName, m_assetRequests[0].BundleName, m_assetRequests[0].m_completeDeleGate));
            }
            loadedDelegate(request.asset);
        }
        else
        {
            // A bundle name missing from m_bundles reports null to the caller.
            loadedDelegate(null);
        }
    }


    // return true if found the asset, false if asset wasn't in this pack or its assetbundles (but might Never resolve)
    public bool LoadBundleForLevel(string levelName)
    {
        // A level whose bundle is already open reports success without opening it again.
        foreach (AssetBundle ab in this.m_loadedLevelBundles)
        {
            if (ab.name == levelName)
            {
                return true;
            }
        }
        string assetName;
        // Passing true skips every bundle not flagged as a level bundle.
        SolrotoBundle solrotoBundle = GetSolrotoBundleForAsset(levelName, true, out assetName);
        if (solrotoBundle != null)
        {
            string versionedFolderFullName = System.IO.Path.Combine(m_dataPath, VersionedFolderName);
            string packFolder = System.IO.Path.Combine(versionedFolderFullName, PackName);
            string indexPackFullName = System.IO.Path.Combine(packFolder, solrotoBundle.m_bundleName);
            AssetBundle ab = AssetBundle.CreateFromFile(indexPackFullName);
            // The bundle is renamed to the level name, not its file name, because that is the key
            // the level methods search for.
            ab.name = levelName;
            m_loadedLevelBundles.Add(ab);
            return true;
        }
        return false;
    }
    public bool UnloadBundleForLevel(string levelName)
    {
        foreach (AssetBundle ab in this.m_loadedLevelBundles)
        {
            if (ab.name == levelName)
            {
                // The method returns right after Remove, so the foreach never continues over the
                // changed list.
                ab.Unload(false);
                m_loadedLevelBundles.Remove(ab);
                return true;
            }
        }
        return false;
    }

    public void UnloadAll()
    {
        if (m_currentlyLoadedBundle != null)
        {
            // Unload(true) also destroys every object already loaded from the bundle.
            m_currentlyLoadedBundle.Unload(true);
        }
        foreach (AssetBundle ab in this.m_loadedLevelBundles)
        {
            ab.Unload(true);
        }
    }

    /// <summary>
    /// Compares the name with each file-table entry after stripping the directory and extension,
    /// and returns the first bundle with a match.
    /// </summary>
    private SolrotoBundle GetSolrotoBundleForAsset(string assetName, bool lookingForLevel, out string assetNameWithExt)
    {
        foreach (SolrotoBundle bundle in this.m_bundles)
        {
            if (lookingForLevel && !bundle.m_levelBundle)
            {
                continue;
            }
            foreach (string file in bundle.m_fileTable)
            {
                string actualAssetNameFormFile = Path.GetFileNameWithoutExtension(file);
                if ( actualAssetNameFormFile == assetName)
                {
                    assetNameWithExt = file;
                    return bundle;
                }
            }
        }
        // When no bundle matches, the out value is empty and the result is null.
        assetNameWithExt = string.Empty;
        return null;
    }

    private SolrotoBundle GetSolrotoBundleByName(string bundleName)
    {
        foreach (SolrotoBundle bundle in this.m_bundles)
        {
            if (bundle.m_bundleName == bundleName)
                return bundle;
        }
        return null;
    }

}
