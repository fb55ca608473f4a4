/*
 * Keeps a single persistent instance that registers spawnable assets by name with reference counts
 * and coordinates network view IDs between peers. Spawn and SpawnUnit create the object locally
 * and then, in a multiplayer game, send an RPC with the asset name so other peers create it from
 * their own registry. View ID requests are stored per object name. One peer allocates the ID and
 * broadcasts NewViewIDAllocated, which fires the first callback. EveryoneHasNetworkView then fires
 * the second callback once both sides hold the ID.
 */
using UnityEngine;
using Serialization;
using System.Collections.Generic;

public class NetworkSyncer : MonoBehaviour
{
    public delegate void NetworkViewIDRetrievedDelegate (NetworkViewID retrievedNetworkViewID);
    public delegate void EveryoneRetrievedNetworkViewDelegate ();
    /// <summary>
    /// Registered assets are keyed by asset name, which is also the name sent in spawn RPCs.
    /// </summary>
    Dictionary<string, AssetReferenceReference>    m_assetReferences  = new Dictionary<string, AssetReferenceReference>();
    /// <summary>
    /// Each object name has one entry. It can be created by a local request, by a GetNewViewID
    /// placeholder, or by an ID announced by a peer.
    /// </summary>
    Dictionary<string, NetworkViewRequest>         m_networkViewIDs   = new Dictionary<string, NetworkViewRequest>();

    public static NetworkSyncer Instance { get; private set; }

    /// <summary>
    /// Pairs an asset with the number of AddAsset calls not yet matched by RemoveAsset. The count
    /// starts at 1.
    /// </summary>
    class AssetReferenceReference
    {
        public AssetReferenceReference(AssetReference assetReference)
        {
            m_refCount = 1;
            m_assetReference = assetReference;
        }

        public AssetReference m_assetReference;
        public int m_refCount;
    };

    /// <summary>
    /// The delegate constructor is used for a local request, and the ID-only constructor is used
    /// for an entry learned through an RPC.
    /// </summary>
    class NetworkViewRequest
    {
        public NetworkViewRequest(NetworkViewIDRetrievedDelegate retrievedDelegate, EveryoneRetrievedNetworkViewDelegate everyoneRetrievedDelegate)
        {
            m_networkViewIDRetrievedDelegate = retrievedDelegate;
            m_everyoneRetrievedNetworkViewDelegate = everyoneRetrievedDelegate;
        }

        public NetworkViewRequest(NetworkViewID viewID)
        {
            m_viewID = viewID;
        }
        public NetworkViewID                                m_viewID;
        public NetworkViewIDRetrievedDelegate               m_networkViewIDRetrievedDelegate;
        public EveryoneRetrievedNetworkViewDelegate         m_everyoneRetrievedNetworkViewDelegate;
    };

    private void Log(string log)
    {
        if( NetworkController.DEBUG )
        {
            DebugOut.Log(log);
        }
    }


    void Awake()
    {
        //////////////////////////////////////////
        // destroy this object if an instance already exists
        if (Instance != null)
        {
            // A second instance destroys itself at once, so Instance keeps pointing at the first
            // one.
            Object.DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(this);

    }

    public AssetReference GetAssetReference ( string ID )
    {
        if ( m_assetReferences.ContainsKey( ID ) )
        {
            return m_assetReferences[ ID ].m_assetReference;
        }
        // Unknown IDs return null rather than throwing.
        return null;
    }

    public void AddAsset(AssetReference assetRef )
    {
        if ( m_assetReferences.ContainsKey( assetRef.AssetName ) )
        {
            // A duplicate registration only raises the count. For example, two AddAsset calls
            // followed by one RemoveAsset leave the asset registered.
            m_assetReferences[assetRef.AssetName].m_refCount++;
            return;
        }
        m_assetReferences.Add( assetRef.AssetName, new AssetReferenceReference ( assetRef ) );
    }
    public void RemoveAsset( AssetReference assetRef )
    {
        if ( m_assetReferences.ContainsKey( assetRef.AssetName ) )
        {
            AssetReferenceReference reference = m_assetReferences[ assetRef.AssetName ];
            // The entry is dropped when the count reaches zero. A name that was never added is
            // ignored.
            if ( --reference.m_refCount <= 0 )
            {
                m_assetReferences.Remove( assetRef.AssetName );
            }
        }
    }

    /// <summary>
    /// Wraps the viewID of the NetworkView component on this object.
    /// </summary>
    public NetworkViewID networkViewID
    {
        get
        {
            return networkView.viewID;
        }
        set
        {
            networkView.viewID = value;
        }
    }

    public static GameObject Spawn(AssetReference asset, Vector3 pos, Quaternion rot, LaneScript lane, PlayerData player)
    {
        if(Instance == null)
        { 
            return null;
        }

        GameObject newGameObject = (GameObject)Instantiate(asset.m_asset, pos, rot);

        SpawnableObject newSpawnedObject = newGameObject.GetComponent<SpawnableObject>();
        // The object name includes the instance ID. That exact name is sent to other peers, so the
        // copy on each peer is named the same.
        newSpawnedObject.Initialise(newSpawnedObject.name + newSpawnedObject.GetInstanceID().ToString(), lane, player);

        if( NetworkController.Instance.InMultiplayerGame() )
        {
            DebugOut.Assert( Instance.m_assetReferences.ContainsKey( asset.AssetName ) );

            // Other peers look the asset up by name in their own registry and pick the lane by ID,
            // so they must have added the same asset.
            Instance.networkView.RPC("SpawnRemote", RPCMode.Others, asset.AssetName, pos, rot, newSpawnedObject.name, lane.ID);
        }

        return newSpawnedObject.gameObject;
    }

    public static GameObject SpawnUnit(AssetReference asset, Vector3 pos, Quaternion rot, LaneScript lane, PlayerData player, CardData cardData )
    {
        if(Instance == null)
        { 
            return null;
        }

        GameObject newGameObject = (GameObject)Instantiate(asset.m_asset, pos, rot);

        Unit newSpawnedObject = newGameObject.GetComponent<Unit>();
        newSpawnedObject.Initialise(newSpawnedObject.name + newSpawnedObject.GetInstanceID().ToString(), lane, player, cardData);

        if( NetworkController.Instance.InMultiplayerGame() )
        {
            DebugOut.Assert( Instance.m_assetReferences.ContainsKey( asset.AssetName ) );

            // Card data travels as a byte array through UnitySerializer and is deserialized again
            // in SpawnUnitRemote.
            Instance.networkView.RPC("SpawnUnitRemote", RPCMode.Others, asset.AssetName, pos, rot, newSpawnedObject.name, lane.ID, UnitySerializer.Serialize(cardData));
        }

        return newSpawnedObject.gameObject;
    }

    [RPC]
    void SpawnRemote( string refName, Vector3 pos, Quaternion rot, string name, int laneID )
    {
        DebugOut.Assert(m_assetReferences.ContainsKey(refName));
        // If the name is not registered here, the assert reports it and nothing is spawned.
        if (m_assetReferences.ContainsKey(refName))
        {
            GameObject newGameObject = (GameObject)Instantiate(m_assetReferences[refName].m_assetReference.m_asset, pos, rot);
            SpawnableObject spawnedObj = newGameObject.GetComponent <SpawnableObject> ();

            LaneScript lane = ControllerBattlefield.Instance.lanes [laneID];
            // Objects spawned by RPC always belong to the remote player on this peer.
            PlayerData player = ControllerBattlefield.Instance.m_remotePlayer;

            spawnedObj.Initialise(name, lane, player);
        }
    }

    [RPC]
    void SpawnUnitRemote( string refName, Vector3 pos, Quaternion rot, string name, int laneID, byte[] serialisedCardData )
    {
        DebugOut.Assert(m_assetReferences.ContainsKey(refName));
        if (m_assetReferences.ContainsKey(refName))
        {
            CardData cardData = (CardData)Serialization.UnitySerializer.Deserialize(serialisedCardData);
            GameObject newGameObject = (GameObject)Instantiate(m_assetReferences[refName].m_assetReference.m_asset, pos, rot);
            Unit spawnedObj = newGameObject.GetComponent <Unit> ();

            LaneScript lane = ControllerBattlefield.Instance.lanes [laneID];
            PlayerData player = ControllerBattlefield.Instance.m_remotePlayer;

            spawnedObj.Initialise(name, lane, player, cardData);
        }
    }

    public void ClearNetworkViewIds()
    {
        // Pending callbacks are discarded along with the IDs.
        m_networkViewIDs.Clear();
    }

    public void RequestNetworkViewIDForObject(string objectName, NetworkSyncer.NetworkViewIDRetrievedDelegate retrievedDelegate, NetworkSyncer.EveryoneRetrievedNetworkViewDelegate everyoneRetrievedDelegate, bool overrideRandom = false, bool shouldBeMine = false )
    {
        if( NetworkController.Instance.InMultiplayerGame() == false )
        {
            // Outside multiplayer both callbacks fire immediately with an unassigned ID, so
            // callers need no separate offline path.
            retrievedDelegate(NetworkViewID.unassigned);
            everyoneRetrievedDelegate();
            return;
        }

        DebugOut.Assert( retrievedDelegate != null );

        if ( m_networkViewIDs.ContainsKey( objectName ) && m_networkViewIDs[ objectName ].m_viewID != NetworkViewID.unassigned )
        {
            // call the callback
            retrievedDelegate( m_networkViewIDs[ objectName ].m_viewID );
            
            // we have already allocated this, so someone else will be querying for it, so we need to alter the everyoneRetrieved callback, 
            // which is waiting for the response to an RPC
            m_networkViewIDs[ objectName ].m_everyoneRetrievedNetworkViewDelegate = everyoneRetrievedDelegate; 
            // RPCMode.All also runs the RPC locally, so this peer's everyone-callback fires along
            // with the allocating peer's callback.
            networkView.RPC("EveryoneHasNetworkView", RPCMode.All, objectName );
            return;
        }

        if ( !m_networkViewIDs.ContainsKey ( objectName ) )
        {
            // Only the first request for a name stores its delegates.
            m_networkViewIDs.Add( objectName, new NetworkViewRequest ( retrievedDelegate, everyoneRetrievedDelegate ) );
        }

        // With overrideRandom, shouldBeMine chooses whether this peer allocates the ID or asks the
        // others to do it.
        if ( overrideRandom )
        {
            if ( shouldBeMine )
            {
                GetNewViewID( objectName );
            }
            else
            {
                networkView.RPC("GetNewViewID", RPCMode.Others, objectName );
            }
        }
        else
        {
            // we want to randomly allocate the ownership between instances
            UnityEngine.Random.seed = objectName.GetHashCode();
            // Seeding with the name's hash gives peers that compute the same hash the same number.
            // This also reseeds UnityEngine.Random for everything that uses it afterward.
            int random = UnityEngine.Random.Range( 0, 100 );

            // does this instance own it, if not then ask for the id
            if ( random >= 50 && NetworkController.Instance.IsServer() == true || random < 50 && NetworkController.Instance.IsServer() == false )
            {
                GetNewViewID( objectName );
            }
            else
            {
                networkView.RPC("GetNewViewID", RPCMode.Others, objectName );
            }
        }
    }

    [RPC]
    void GetNewViewID ( string objectName )
    {
        if ( m_networkViewIDs.ContainsKey ( objectName ) == false )
        {
            // The placeholder marks the name as in progress. The broadcast to All then fills it
            // locally through NewViewIDAllocated.
            m_networkViewIDs.Add( objectName, new NetworkViewRequest ( NetworkViewID.unassigned ) );
            networkView.RPC("NewViewIDAllocated", RPCMode.All, objectName, Network.AllocateViewID () );
        }
        else if ( m_networkViewIDs[ objectName ].m_viewID == NetworkViewID.unassigned ) // created but not allocated
        {
            // This entry came from a local request that has not received an ID yet, so a fresh ID
            // is allocated.
            networkView.RPC("NewViewIDAllocated", RPCMode.All, objectName, Network.AllocateViewID () );
        }    
        else
        {
            // this must have been requested by another instance who has completed the request for both this, and the other instance,
            // this is just a waste of bandwidth!
            networkView.RPC("EveryoneHasNetworkView", RPCMode.All, objectName ); 
        }
    }

    [RPC]
    void NewViewIDAllocated ( string objectName, NetworkViewID newViewID )
    {
        if ( m_networkViewIDs.ContainsKey ( objectName ) == false )
        {
            // A peer that has not asked for this name yet records the ID, so its later request
            // takes the immediate path in RequestNetworkViewIDForObject.
            m_networkViewIDs.Add( objectName, new NetworkViewRequest ( newViewID ) );
        }
        else
        {
            if ( m_networkViewIDs[ objectName ].m_viewID == NetworkViewID.unassigned )
            {
                m_networkViewIDs[ objectName ].m_viewID = newViewID;
            }
            else
            {
                // this must have been requested by another instance who has completed the request for both this, and the other instance,
                // this is just a waste of bandwidth!
                networkView.RPC("EveryoneHasNetworkView", RPCMode.All, objectName ); 
            }
            // The retrieved-callback fires at most once and is cleared afterward.
            if ( m_networkViewIDs[ objectName ].m_networkViewIDRetrievedDelegate != null )
            {
                m_networkViewIDs[ objectName ].m_networkViewIDRetrievedDelegate( m_networkViewIDs[ objectName ].m_viewID );
                m_networkViewIDs[ objectName ].m_networkViewIDRetrievedDelegate = null;
            }

        }
    }

    [RPC]
    void EveryoneHasNetworkView ( string objectName )
    {
        // An RPC can arrive for a name this peer has no entry for, or whose callback has already
        // run, so these cases only log.
        if ( m_networkViewIDs.ContainsKey ( objectName ) == false )
        {
            DebugOut.Log( "Network view does not exists for: " + objectName );
            return;
        }

        if ( m_networkViewIDs[ objectName ].m_everyoneRetrievedNetworkViewDelegate == null )
        {
            DebugOut.Log( "Network view callback does not exists for: " + objectName );
            return;
        }

        m_networkViewIDs[ objectName ].m_everyoneRetrievedNetworkViewDelegate();

        // Clearing the callback means a repeated broadcast does not call it again.
        m_networkViewIDs[ objectName ].m_everyoneRetrievedNetworkViewDelegate = null;
    }
}
