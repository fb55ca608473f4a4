/*
 * Loads a named asset through PackMan, but first reuses an asset another AssetReference of the
 * same name has already registered with NetworkSyncer. After a load, this reference is registered
 * with NetworkSyncer too. UnloadAsset removes it and clears the asset.
 */
using UnityEngine;

[System.Serializable]
public class AssetReference
{
    [SerializeField]
    private string m_assetName;
    
    [System.NonSerialized]
    public Object m_asset;

    public delegate void AssetRefLoadedDelegate(AssetReference loadedRef);

    private AssetRefLoadedDelegate m_externalDelegate;

    public string AssetName
    {
        get 
        { 
            return m_assetName;
        }
    }

    public Object LoadAsset()
    {
        AssetReference assetReference = NetworkSyncer.Instance.GetAssetReference(this.AssetName);
        // A registered reference with the same name supplies its asset, and PackMan loads only
        // when none exists.
        m_asset = (assetReference != null) ? assetReference.m_asset : PackMan.Instance.LoadAsset(m_assetName);
        NetworkSyncer.Instance.AddAsset(this);
        return m_asset;
    }

    public bool LoadAssetAsync(AssetRefLoadedDelegate loadedDelegate)
    {
        m_externalDelegate = loadedDelegate;
        AssetReference assetReference = NetworkSyncer.Instance.GetAssetReference(this.AssetName);
        if (assetReference != null)
        {
            // A cached asset completes the request at once, so the caller's delegate runs before
            // this method returns.
            AssetLoadedDelegate(assetReference.m_asset);
            return true;
        }
        else
        {
            return PackMan.Instance.LoadAssetAsync(m_assetName, AssetLoadedDelegate);
        }


    }
    public void AssetLoadedDelegate(Object loadedObj)
    {
        DebugOut.AssertErr(loadedObj != null, "Tried to load AssetReference " + m_assetName + " but loaded object was null!");

        m_asset = loadedObj;

        if (loadedObj != null)
        {
            NetworkSyncer.Instance.AddAsset(this);
        }

        if (m_externalDelegate != null)
        {
            m_externalDelegate(this);
        }
        // The caller's delegate is cleared after it runs, so a later load that has no delegate
        // cannot fire it again.
        m_externalDelegate = null;
    }
    public void UnloadAsset()
    {
        NetworkSyncer.Instance.RemoveAsset(this);
        m_asset = null;
    }

}
