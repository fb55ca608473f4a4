/*
 * Base behaviour for battlefield objects that keeps their actions in step across a two-peer
 * network game and drives their effects, sprites and sounds by name. Initialise deactivates the
 * object and, in multiplayer, adds a NetworkView and waits for its ID before ReadyForGamePlay
 * activates it; offline it activates at once. Game actions go through NetworkFunction,
 * NetworkCriticalPathStrict/Dumb or NetworkAssert, which send a RemoteNetworkFunction RPC carrying
 * a NetworkAction code and run the method by name through InvokeInternal. Update expires waiting
 * actions after one second and destroys finished particle emitters. Effects load asynchronously
 * through PackMan and are placed on named child "dummy" transforms when the asset arrives.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Serialization;

public abstract class SpawnableObject : MonoBehaviour
{
	/// <summary>
	/// Sent over the wire as its int value, so the order of these members must match on both peers.
	/// </summary>
	private enum NetworkAction
	{
		FUNCTION_CALL,
		CRITICAL_PATH_STRICT,
		CRITICAL_PATH_DUMB,
		ASSERT
	}
	
	//the only methods a remote client may name in RemoteNetworkFunction: the names passed to NetworkFunction and NetworkCriticalPathStrict/Dumb; add a new one here
	private static readonly string[] NETWORK_FUNCTIONS = new string[] {
		"ActuallyShiftSubLane", "AddGold", "BeamAttackInternal", "CollectCard", "CompleteSubLaneShift", "DecreaseHealth",
		"DominateInternal", "EndCombat", "EndForTheEmperor", "FireCannonInternal", "FireOnMyTargetInternal",
		"FlamethrowerSpinInternal", "ForTheEmperorinternal", "GetBackInTheFightInternal", "IncreaseHealthInternal",
		"InfernoInternal", "InstantShiftSubLane", "JetpackToInternal", "KillImmediatelyInternal", "KillUnitInternal",
		"LookOutSirInternal", "RangedAttack", "RemoveStatusEffect", "RequestChangeStateInternal", "SelectCardInternal",
		"SetFleeingInternal", "SpawnCard", "StartAuraAbilityInternal", "StartTeleportInternal", "StateChange",
		"StopActiveAbilityInternal", "StopTrukkInternal", "Stun", "TerminateStasisGrenade", "ThrowGrenadeInternal"
	};
	
	/// <summary>
	/// Ground type read from an effect name's suffix, used to swap the effect to the current
	/// level's ground.
	/// </summary>
	private enum effectEnv_e
	{
		MUD,
		DUST,
		SNOW,
		NONE
	}
	
	/// <summary>
	/// True only once NetworkInit has set up a NetworkView in a multiplayer game; while false every
	/// network helper just runs the method locally and incoming RPCs are ignored.
	/// </summary>
	protected bool m_netEnabled = false;
	public Unit m_unitScript = null;
	
	/// <summary>
	/// Seconds a critical-path action may wait for its partner on the other peer before Update
	/// gives up on it.
	/// </summary>
	private readonly float NETWORK_CRITICAL_PATH_TIMEOUT = 1.0f;
	private readonly float NETWORK_ASSERT_TIMEOUT = 1.0f;
	
	/// <summary>
	/// Particle systems this object started; UpdateEmitters destroys them once they stop being
	/// alive.
	/// </summary>
	protected List<ParticleSystem> emitters = new List<ParticleSystem>();
	
	/// <summary>
	/// Single slot for a critical-path call made on this peer while the other peer's matching RPC
	/// has not arrived yet.
	/// </summary>
	private NetworkCriticalPathAction m_actionPendingNetworkConfirmationStrict = new NetworkCriticalPathAction();
	/// <summary>
	/// FIFO of critical-path RPCs from the other peer that arrived before this peer reached the
	/// same call.
	/// </summary>
	private Queue m_actionsPendingRequestStrict = new Queue();
	private NetworkCriticalPathAction m_actionPendingNetworkConfirmationDumb = new NetworkCriticalPathAction();
	private Queue m_actionsPendingRequestDumb = new Queue();
	/// <summary>
	/// Assert names received from the other peer with no local match yet, and the reverse below;
	/// each side clears the other's entry when its own matching assert comes in.
	/// </summary>
	private List<NetworkCriticalPathAction> m_remoteNetworkAsserts = new List<NetworkCriticalPathAction>();
	private List<NetworkCriticalPathAction> m_localNetworkAsserts = new List<NetworkCriticalPathAction>();
	
	//use NetworkLog instead
	private static bool NET_LOGGING = false;
	/// <summary>
	/// Writes nothing unless the static NET_LOGGING switch is on and the build is not final; the
	/// prefix carries minute:millisecond, the object name and whether this peer is authority.
	/// </summary>
	protected void NetworkLog(string log)
	{
		if(NET_LOGGING == true && !Versions.finalBuild)
		{
			string owner;
			if(IsNetworkAuthority())
			{
				owner = "Authority";
			}
			else
			{
				owner = "Not autority";
			}
			DebugOut.Log ("NetLog: |" + System.DateTime.Now.Minute.ToString() + ":" + System.DateTime.Now.Millisecond.ToString() + "| "  +name+ " " + owner + " :" + log);
		}
	}
	
	virtual public bool IsRetiring()
	{
		return false;
	}

	virtual public bool IsDeadOrDying()
	{
		return false;
	}
	
	/// <summary>
	/// Leaves the object inactive; it only becomes active in ReadyForGamePlay, which may be
	/// deferred until the network view ID has reached all clients.
	/// </summary>
	virtual public void Initialise(string newName, LaneScript myLane, PlayerData myPlayer)
	{
		name = newName;
		lane = myLane;
		player = myPlayer;
		
		gameObject.SetActive(false);
		
		NetworkInit();
	}
	
	/// <summary>
	/// Called by the observing NetworkView; the authority writes its position and the other peer
	/// reads it into pos. A peer only snaps when it has drifted more than 0.5 units, e.g. 0.3 apart
	/// is left alone, 1.0 apart is corrected.
	/// </summary>
	virtual protected void OnSerializeNetworkView(BitStream stream)
	{
		Vector3 pos = transform.position;
		stream.Serialize(ref pos);
		
		if (stream.isReading)
		{
			float distFromServerPos = (transform.position - pos).magnitude;
			if(distFromServerPos > 0.5f)
			{
				NetworkLog ("Positions have wandered, correcting.");
				transform.position = pos;
			}
		}
	}
	
	/// <summary>
	/// Overrides must call this base version, or timeouts and emitter cleanup stop running.
	/// </summary>
	virtual protected void Update()
	{
		UpdateNetworkHandling();
		UpdateEmitters();
	}

	/// <summary>
	/// Each queue is checked only at its head, so at most one timed-out remote request per queue is
	/// dropped and run per frame. Queued remote requests still run on timeout, but a local pending
	/// action that times out is only released and its method is not called.
	/// </summary>
	private void UpdateNetworkHandling()
	{
		if(m_actionsPendingRequestStrict.Count > 0)
		{
			NetworkCriticalPathAction action = (NetworkCriticalPathAction)m_actionsPendingRequestStrict.Peek();
			if(UnityEngine.Time.time - action.WaitingSince > NETWORK_CRITICAL_PATH_TIMEOUT)
			{
				DebugOut.AssertErr(false, "NetworkCriticalPathStrict Error: " + this.name + " timed out on: " + action.ActionName);
				
				//emergency exit; out of sync, get back in!
				m_actionsPendingRequestStrict.Dequeue();
				InvokeInternal(action.ActionName, action.Parameter);
			}
		}
		
		if (m_actionsPendingRequestDumb.Count > 0)
		{
			NetworkCriticalPathAction action = (NetworkCriticalPathAction)m_actionsPendingRequestDumb.Peek();
			if(UnityEngine.Time.time - action.WaitingSince > NETWORK_CRITICAL_PATH_TIMEOUT)
			{
				DebugOut.AssertErr(false, "NetworkCriticalPathDumb Error: " + this.name + " timed out on: " + action.ActionName);
				
				//emergency exit; out of sync, get back in!
				m_actionsPendingRequestDumb.Dequeue();
				InvokeInternal(action.ActionName, action.Parameter);
			}
		}
		
		if (m_remoteNetworkAsserts.Count > 0)
		{
			// Walks backwards so RemoveAt does not shift unvisited entries.
			for(int i = m_remoteNetworkAsserts.Count-1; i >= 0; --i)
			{
				if(UnityEngine.Time.time - m_remoteNetworkAsserts[i].WaitingSince > NETWORK_ASSERT_TIMEOUT)
				{
					DebugOut.AssertErr(false, "NetworkAssert Error: " + this.name + " timed out on: " + m_remoteNetworkAsserts[i].ActionName);
					m_remoteNetworkAsserts.RemoveAt(i);
				}
			}
		}
		
		if (m_localNetworkAsserts.Count > 0)
		{
			for(int i = m_localNetworkAsserts.Count-1; i >= 0; --i)
			{
				if(UnityEngine.Time.time - m_localNetworkAsserts[i].WaitingSince > NETWORK_ASSERT_TIMEOUT)
				{
					DebugOut.AssertErr(false, "NetworkAssert Error: " + this.name + " timed out on: " + m_localNetworkAsserts[i].ActionName);
					m_localNetworkAsserts.RemoveAt(i);
				}
			}
		}
		
		if (m_actionPendingNetworkConfirmationStrict.IsSet() && (UnityEngine.Time.time - m_actionPendingNetworkConfirmationStrict.WaitingSince) > NETWORK_CRITICAL_PATH_TIMEOUT)
		{
			DebugOut.AssertErr(false, "NetworkCriticalPathStrict Error: " + this.name + " timed out on: " + m_actionPendingNetworkConfirmationStrict.ActionName);
			m_actionPendingNetworkConfirmationStrict.Release();
		}

		if (m_actionPendingNetworkConfirmationDumb.IsSet() && (UnityEngine.Time.time - m_actionPendingNetworkConfirmationDumb.WaitingSince) > NETWORK_CRITICAL_PATH_TIMEOUT)
		{
			DebugOut.AssertErr(false, "NetworkCriticalPathDumb Error: " + this.name + " timed out on: " + m_actionPendingNetworkConfirmationDumb.ActionName);
			m_actionPendingNetworkConfirmationDumb.Release();
		}
	}
	
	//Setup the network view and associated script
	private void NetworkInit()
	{
		// The two trailing flags are true and the local ownership for buildings, false and false
		// for everything else. m_netEnabled is set before the ID arrives, so network helpers
		// already take the networked path in that window.
		if(NetworkController.Instance.InMultiplayerGame())
		{
			m_scriptSyncView = this.gameObject.AddComponent<NetworkView>();
			m_scriptSyncView.observed = this;
			m_scriptSyncView.viewID = NetworkViewID.unassigned;
			
			//Request an ID for our sync network view:
			//if we are a building and own the new object, set it as mine
			
			Building building = (this as Building);
			
			if(building == null)
			{
				NetworkSyncer.Instance.RequestNetworkViewIDForObject(this.name+"Script", ScriptViewIDAllocated, ViewIDRetrievedOnAllClients, false, false);
			}
			else
			{
				NetworkSyncer.Instance.RequestNetworkViewIDForObject(this.name+"Script", ScriptViewIDAllocated, ViewIDRetrievedOnAllClients, true, IsLocallyOwned());
			}
			
			m_netEnabled = true;
		}
		else
		{
			ReadyForGamePlay();
		}
	}
	
	/// <summary>
	/// After this every critical path invokes directly and RemoteNetworkFunction drops incoming
	/// calls; anything queued or pending is discarded without being run.
	/// </summary>
	protected void DisableNetwork()
	{
		m_netEnabled = false;
		
		//clear any outstanding network actions
		if(m_actionPendingNetworkConfirmationStrict.IsSet())
			m_actionPendingNetworkConfirmationStrict.Release();
		if(m_actionPendingNetworkConfirmationDumb.IsSet())
			m_actionPendingNetworkConfirmationDumb.Release();
		
		m_actionsPendingRequestStrict.Clear();
		m_actionsPendingRequestDumb.Clear();
		
		m_localNetworkAsserts.Clear();
		m_remoteNetworkAsserts.Clear();
	}
	
	private void ScriptViewIDAllocated(NetworkViewID viewID)
	{
		m_scriptSyncView.viewID = viewID;
	}
	
	/// <summary>
	/// If no ID was assigned by now the object never reaches ReadyForGamePlay and stays inactive.
	/// </summary>
	private void ViewIDRetrievedOnAllClients()
	{
		if(m_scriptSyncView.viewID != NetworkViewID.unassigned)
		{
			NetworkLog ("NetworkView allocated m_scriptSyncView: " + m_scriptSyncView.viewID.ToString());
			ReadyForGamePlay();
		}
	}
	
	/// <summary>
	/// Test objects are never treated as owned; otherwise ownership is a reference comparison with
	/// the battlefield's active player.
	/// </summary>
	public bool IsLocallyOwned()
	{
		if(bTestObject == true)
		{
			return false;
		}
		
		if (player == ControllerBattlefield.Instance.activePlayer)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Offline play always counts as authority; online it is whichever peer owns the script's
	/// NetworkView.
	/// </summary>
	public bool IsNetworkAuthority()
	{
		return m_netEnabled == false || m_scriptSyncView.isMine;
	}

	/// <summary>
	/// Authority tells the other peer, then runs the method at once. The other peer never runs its
	/// own request directly: it either consumes an already queued remote request, running the
	/// remote's name and parameter and asserting the names match, or parks the request until
	/// RemoteNetworkFunction delivers the match.
	/// </summary>
	protected void NetworkCriticalPathStrict(string functionName, object parameter)
	{
		string param = (parameter == null) ? string.Empty : " " + parameter.ToString();
		NetworkLog ("NetworkCriticalPathStrict " + functionName + param);
		
		if(m_netEnabled == false)
		{
			InvokeInternal(functionName, parameter);
			return;
		}
		
		if(IsNetworkAuthority())
		{
			// The RPC is sent before the local call so the other peer's request is issued even if
			// the local method changes state that matters.
			base.networkView.RPC("RemoteNetworkFunction", RPCMode.Others, functionName, (int)NetworkAction.CRITICAL_PATH_STRICT, UnitySerializer.Serialize(parameter));
			InvokeInternal(functionName, parameter);
		}
		else
		{
			if(m_actionsPendingRequestStrict.Count > 0)
			{
				NetworkCriticalPathAction action = (NetworkCriticalPathAction)m_actionsPendingRequestStrict.Dequeue();
				DebugOut.AssertErr(action.ActionName == functionName, "NetworkCriticalPathStrict Error: " + this.name + " tried to execute a different path to the other client. We were trying to do: " + functionName + " other client was trying to: " + action.ActionName);
				
				InvokeInternal(action.ActionName, action.Parameter);
			}
			else
			{
				// Only one slot exists; NetworkYielding reports true until the matching RPC or the
				// timeout clears it.
				m_actionPendingNetworkConfirmationStrict.Set(functionName, UnityEngine.Time.time, parameter);
			}
		}
	}
	
	protected void NetworkCriticalPathStrict(string functionName)
	{
		NetworkCriticalPathStrict(functionName, null);
	}
	
	/// <summary>
	/// Same handshake as the strict version except that names are not compared: whatever the
	/// authority sent is run, even if this peer was asking for something else.
	/// </summary>
	protected void NetworkCriticalPathDumb(string functionName, object parameter)
	{
		string param = (parameter == null) ? string.Empty : " " + parameter.ToString();
		NetworkLog ("NetworkCriticalPathDumb " + functionName + param);
		
		if(m_netEnabled == false)
		{
			InvokeInternal(functionName, parameter);
			return;
		}
		
		if(IsNetworkAuthority())
		{
			base.networkView.RPC("RemoteNetworkFunction", RPCMode.Others, functionName, (int)NetworkAction.CRITICAL_PATH_DUMB, UnitySerializer.Serialize(parameter));
			InvokeInternal(functionName, parameter);
		}
		else
		{
			if(m_actionsPendingRequestDumb.Count > 0)
			{
				NetworkCriticalPathAction action = (NetworkCriticalPathAction)m_actionsPendingRequestDumb.Dequeue();
				InvokeInternal(action.ActionName, action.Parameter);
			}
			else
			{
				m_actionPendingNetworkConfirmationDumb.Set(functionName, UnityEngine.Time.time, parameter);
			}
		}
	}
	
	protected void NetworkCriticalPathDumb(string functionName)
	{
		NetworkCriticalPathDumb(functionName, null);
	}
	
	//only gets sent if its lagging
	protected void NetworkAssert(string assertName)
	{
		NetworkLog("NetworkAssert " + assertName);
		if(Versions.finalBuild == true || m_netEnabled == false)
			return;
		
		bool matchFound = false;
		for(int i = 0; i < m_remoteNetworkAsserts.Count; ++i)
		{
			if(m_remoteNetworkAsserts[i].ActionName == assertName)
			{
				m_remoteNetworkAsserts.RemoveAt(i--);
				matchFound = true;
				break;
			}
		}
		
		if(matchFound == false)
		{
			m_localNetworkAsserts.Add(new NetworkCriticalPathAction(assertName, UnityEngine.Time.time));
		}
		
		base.networkView.RPC("RemoteNetworkFunction", RPCMode.Others, assertName, (int)NetworkAction.ASSERT, UnitySerializer.Serialize(assertName));
	}
	
	/// <summary>
	/// Fire-and-forget: every peer, authority or not, runs the method locally and asks the others
	/// to run it too, with no ordering or confirmation.
	/// </summary>
	protected void NetworkFunction(string functionName, object parameter)
	{
		string param = (parameter == null) ? string.Empty : " " + parameter.ToString();
		NetworkLog ("NetworkFunction " + functionName + " " + param);
		
		if(m_netEnabled == true)
		{
			base.networkView.RPC("RemoteNetworkFunction", RPCMode.Others, functionName, (int)NetworkAction.FUNCTION_CALL, UnitySerializer.Serialize(parameter));
		}
		InvokeInternal(functionName, parameter);

	}
	
	protected void NetworkFunction(string functionName)
	{
		NetworkFunction(functionName, null);
	}

	[RPC]
	private void RemoteNetworkFunction(string functionName, int networkAction, byte[] inParam)
	{
		if(m_netEnabled == false)
			return;
		
		NetworkAction action = (NetworkAction)networkAction;
		// Asserts carry only a label, so they bypass the name list; any other name not in
		// NETWORK_FUNCTIONS is dropped before its parameter is deserialized.
		if(action != NetworkAction.ASSERT && Array.IndexOf(NETWORK_FUNCTIONS, functionName) < 0)
			return;
		
		object parameter = null;
		
		if(inParam != null)
		{
			parameter = UnitySerializer.Deserialize(inParam);
		}
		
		switch(action)
		{
			case NetworkAction.CRITICAL_PATH_STRICT:
			{
				string param = (parameter == null) ? string.Empty : " " + parameter.ToString();
				NetworkLog ("RemoteCriticalPathStrict " + functionName + param);
				// This peer already parked the same call, so the remote parameter is used and the
				// local one is discarded.
				if(m_actionPendingNetworkConfirmationStrict.IsSet())
				{
					DebugOut.AssertErr(m_actionPendingNetworkConfirmationStrict.ActionName == functionName, "NetworkCriticalPathStrict Error: " + this.name + " tried to execute a different path to the other client. Other client was trying to do: " + functionName + "  we were trying to: " + m_actionPendingNetworkConfirmationStrict.ActionName);
					
					m_actionPendingNetworkConfirmationStrict.Release();
					InvokeInternal(functionName, parameter);
				}
				else
				{
					m_actionsPendingRequestStrict.Enqueue(new NetworkCriticalPathAction(functionName, UnityEngine.Time.time, parameter));
				}
				break;
			}
			case NetworkAction.CRITICAL_PATH_DUMB:
			{
				string param = (parameter == null) ? string.Empty : " " + parameter.ToString();
				NetworkLog ("RemoteCriticalPathDumb " + functionName + param);
				if(m_actionPendingNetworkConfirmationDumb.IsSet())
				{
					//remove the lock we set locally
					m_actionPendingNetworkConfirmationDumb.Release();
					InvokeInternal(functionName, parameter);
				}
				else
				{
					//queue those actions we are told happened 
					m_actionsPendingRequestDumb.Enqueue(new NetworkCriticalPathAction(functionName, UnityEngine.Time.time, parameter));
				}
				break;
			}
			case NetworkAction.FUNCTION_CALL:
			{
				NetworkLog ("RemoteNetworkFunction " + functionName + " " + parameter);
				
				InvokeInternal(functionName, parameter);
				break;
			}
			case NetworkAction.ASSERT:
			{
				NetworkLog ("RemoteAssert " + functionName);
				
				bool matchFound = false;
				for(int i = 0; i < m_localNetworkAsserts.Count; ++i)
				{
					if(m_localNetworkAsserts[i].ActionName == functionName)
					{
						//clear success!
						m_localNetworkAsserts.RemoveAt(i--);
						matchFound = true;
						break;
					}
				}
				
				if(matchFound == false)
				{
					//queue the remote network assert action for confirmation
					m_remoteNetworkAsserts.Add(new NetworkCriticalPathAction(functionName, UnityEngine.Time.time));
				}
				break;
			}
			// Unknown action codes are ignored.
			default:
			{
				break;
			}
		}
	}
	
	protected void SetupNetworkRepeatFunctionCall(string functionName, float repeatTime)
	{
	}
	
	/// <summary>
	/// Parameterless calls go through MonoBehaviour.Invoke with zero delay, which schedules the
	/// method by name instead of calling it here. Otherwise the method is found by reflection,
	/// public or not; an object[] parameter is spread as the argument list, e.g. new object[]{3,
	/// true} gives two arguments, while a single value 5 becomes new object[]{5}.
	/// </summary>
	protected virtual void InvokeInternal(string methodName, object parameter)
	{
		NetworkLog("InvokeInternal: " + methodName);
		
		if(parameter == null)
		{
			base.Invoke(methodName, 0);
		}
		else
		{
			MethodInfo method = this.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if(method != null)
			{
				method.Invoke(this, parameter as object[] ?? new object[]{parameter});
			}
			else
			{
				Debug.LogError("Could not find method" + methodName);
			}
		}
	}
	
	/// <summary>
	/// True while a local critical-path call is waiting for the other peer.
	/// </summary>
	public bool NetworkYielding
	{
		get { return m_actionPendingNetworkConfirmationStrict.IsSet() || m_actionPendingNetworkConfirmationDumb.IsSet();}
	}
	
	//This call is here so that the spawnableObject sub class can setup any of our private objects.
	virtual protected void ReadyForGamePlay()
	{
		//finally enable u
		gameObject.SetActive(true);
		
		// Cached for the sound helpers below, which do nothing while it is null.
		m_unitScript = gameObject.GetComponent<Unit>();
	}
	
	//obsolete
	private void InternalSpawnRandEffectAtDummy(string effectPrefabsAndDummy, bool bAttach)
	{
		string[] temp = effectPrefabsAndDummy.Split(';');
		
		if(temp.Length == 2)//dummy specified
		{
			string[] prefabs = temp[0].Split(',');
			if(prefabs.Length > 0)
			{
				string prefab = prefabs[UnityEngine.Random.Range(0, prefabs.Length)] + ";" + temp[1];//reform the "Prefab;Dummy" format
				
				//call internal function
				InternalSpawnEffectAtDummy(prefab, bAttach);
			}
			else
			{
				//bad attempt
			}
		}
		else
		{
			//bad attempt
		}
	}
	
	/// <summary>
	/// Expects "Prefab;Dummy1,Dummy2" and does nothing without a PackMan instance. The effect is
	/// not created here; the request is stored under the final effect name and completed in
	/// OnParticlePrefabLoaded when the load finishes.
	/// </summary>
	public void InternalSpawnEffectAtDummy(string effectPrefabAndDummy, bool bAttach)
	{
		string[] temp = effectPrefabAndDummy.Split(';');
		
		if(temp.Length==2 && PackMan.Instance!=null)//dummy specified
		{
			string effectName = temp[0];
			string[] dummyNames = temp[1].Split(',');
			
			//Check if we need to modify the effectName for a specific environment:
			effectEnv_e eEnv = effectEnv_e.NONE;
			if( effectName.EndsWith("Mud") )	eEnv = effectEnv_e.MUD;
			else if( effectName.EndsWith("Dust") )	eEnv = effectEnv_e.DUST;
			else if( effectName.EndsWith("Snow") )	eEnv = effectEnv_e.SNOW;
			// Maps a Mud/Dust/Snow effect to the current ground: mountains use Snow, jungle Mud,
			// urban Dust, e.g. "ImpactDust" in a jungle level becomes "ImpactMud". Other
			// environments keep the name, and Replace swaps every occurrence of the suffix word in
			// the name.
			if( eEnv != effectEnv_e.NONE )
			{
				//we need to change it to a different environment.
				string sEnvName = ControllerBattlefield.Instance.currentLevel.environment;
				// Multiplayer reads the environment from the level definition rather than the
				// battlefield's current level.
				if(!Game.Instance.isSinglePlayer)
				{
					sEnvName = LevelDefinitionManager.Instance.CurrentLevel.Environment;
				}
				
				switch(sEnvName)
				{
					case "SCENE_MOUNTAINS_ENVIRONMENT":
						if( eEnv == effectEnv_e.DUST)		effectName = effectName.Replace("Dust","Snow");
						else if( eEnv == effectEnv_e.MUD )	effectName = effectName.Replace("Mud","Snow");
						break;
					case "SCENE_JUNGLE_ENVIRONMENT":
						if (eEnv == effectEnv_e.DUST)		effectName = effectName.Replace("Dust","Mud");
						else if (eEnv == effectEnv_e.SNOW)	effectName = effectName.Replace("Snow","Mud");
						break;
					case "SCENE_URBAN_ENVIRONMENT":
						if (eEnv == effectEnv_e.SNOW)		effectName = effectName.Replace("Snow","Dust");
						else if (eEnv == effectEnv_e.MUD)	effectName = effectName.Replace("Mud","Dust");
						break;
				}
			}
			
			// A second request for the same effect before the first load finishes replaces the
			// first request's dummies and attach flag.
			m_effectPrefabDummy[effectName] = new dummyInfo(bAttach);
			m_effectPrefabDummy[effectName].m_dummyName.AddRange(dummyNames);
			
			PackMan.Instance.LoadAssetAsync(effectName, OnParticlePrefabLoaded);					
		}
		else
		{
		}
	}
	
	private Dictionary<string, dummyInfo> m_effectPrefabDummy = new Dictionary<string,dummyInfo>();
	
	/// <summary>
	/// Pending placement for one effect: its dummy names and whether it should be parented to them.
	/// </summary>
	private class dummyInfo
	{
		public bool m_bAttachToDummy = false;
		public List<string> m_dummyName = new List<string>();
		
		public dummyInfo(bool bAttach)
		{
			m_bAttachToDummy = bAttach;
		}
	}

	//Find a dummy object under our spawable object with a given name.
	protected GameObject GetChildGameObject(string withName) {
		//First check if we have a cached value:
		if( m_childObjCache.ContainsKey(withName)
		   && m_childObjCache[withName]!=null ) {
			return m_childObjCache[withName];
		}
		
		//Otherwise get them all and try to find it, naive search. Just use it for debug
		Transform[] trs = gameObject.transform.GetComponentsInChildren<Transform>();
		foreach( Transform tf in trs )
		{
			if( tf.gameObject.name == withName )
			{
				m_childObjCache[withName] = tf.gameObject;
				return tf.gameObject;
			}
		}
		return null; //We didn't find it.
	}
	private Dictionary<string,GameObject> m_childObjCache = new Dictionary<string, GameObject>();
	
	//Return the dummy with the specified name. First it searches the unity children
	//This make it easier to find objects by name that may turn up under the unity child
	//add.
	protected Transform FindDummy(string dummyName) {
		Transform trDummy = base.transform.Find(dummyName);
		if(trDummy==null) 
		{
			GameObject goFound = GetChildGameObject(dummyName);
			if( goFound != null ) 
			{
				trDummy = goFound.transform;
			}
		}
		return trDummy;
	}
	
	//obsolete-ish
	private void OnParticlePrefabLoaded(UnityEngine.Object loadedObj) 
	{
		Vector3 vPos = transform.position;
		Transform parentDummy = null;
		bool bAttach = false;
		
		if(loadedObj != null)
		{
			if(m_effectPrefabDummy.ContainsKey(loadedObj.name))
			{	
				bAttach = m_effectPrefabDummy[loadedObj.name].m_bAttachToDummy;
				
				List<string> dummyNames =  m_effectPrefabDummy[loadedObj.name].m_dummyName;
				foreach(string s in dummyNames)
				{
					parentDummy = FindDummy(s);
					
					if(parentDummy!=null)
					{
						vPos = parentDummy.position;
						
						bool bFoundSpriteRenderer = false;
						
						SpriteRenderer[] renderers = parentDummy.gameObject.GetComponentsInChildren<SpriteRenderer>();
						foreach(SpriteRenderer r in renderers)
						{
							// A sprite whose name contains the effect name counts as the effect
							// already being present, so it is restarted instead of creating a
							// duplicate.
							if(r != null && r.name.Contains(loadedObj.name))
							{
								bFoundSpriteRenderer = true;
								AnimatedTextureExtendedUV animRestarter = r.gameObject.GetComponent<AnimatedTextureExtendedUV>();
								if(animRestarter != null)
								{
									animRestarter.Restart();
								}
								else
								{
									r.enabled = true;
								}
							}
						}
						if(!bFoundSpriteRenderer)
						{
						
							// Spawned at the dummy's world position with no rotation; the dummy's
							// rotation is applied to the parts below.
							UnityEngine.Object bFPObject = UnityEngine.Object.Instantiate(loadedObj, vPos, Quaternion.identity);
						
							if(bFPObject != null)
							{
								if(bFPObject is GameObject)
								{
									
									GameObject goEffect = (GameObject)bFPObject;
									
									//get emitters
									ParticleSystem[] emitters = goEffect.GetComponentsInChildren<ParticleSystem>();
									
									//look for particle system
									if(emitters.Length > 0)
									{
										foreach(ParticleSystem emitter in emitters)
										{
											
											emitter.transform.rotation = parentDummy.rotation;
											if(bAttach)
											{
												emitter.transform.parent = parentDummy;
											}
											// Registered so UpdateEmitters destroys it once it
											// finishes; the other branches are not registered and
											// are left in place.
											this.emitters.Add(emitter);
											emitter.Play();
										}
									
									}
									else
									{
										//get sprite rotation
										SpriteRenderer sr = goEffect.GetComponent<SpriteRenderer>();
										if (sr != null)
										{
											sr.transform.rotation = parentDummy.rotation;
											if(bAttach)
											{
												sr.transform.parent = parentDummy;	
											}
										}
										else
										{	//as last resort try to set it from the particle system or any renderer
											goEffect.transform.rotation = parentDummy.rotation;
											if(bAttach)
											{	
												goEffect.transform.parent = parentDummy;
											}
										}
									}

								
								}
							}
						}
					}					
				}
				m_effectPrefabDummy.Remove(loadedObj.name);
			}		
		} 
		else 
		{		
		}
	}
	
	//deprecated -> only spawns one random effect at the dummy names specified
	public void AttachRandEffectAtDummy(string effectPrefabsAndDummy)
	{
		InternalSpawnRandEffectAtDummy(effectPrefabsAndDummy, true);
	}
	public void SpawnRandEffectAtDummy(string effectPrefabsAndDummy)
	{
		InternalSpawnRandEffectAtDummy(effectPrefabsAndDummy, false);
	}
	
	public void SpawnEffectAtDummy(string effectPrefabAndDummy)
	{
		InternalSpawnEffectAtDummy(effectPrefabAndDummy, false);
	}
	public void AttachEffectAtDummy(string effectPrefabAndDummy)
	{
		InternalSpawnEffectAtDummy(effectPrefabAndDummy, true);
	}
	
	public void TriggerCameraShake()
	{
		if(BattlefieldCameraScript.Instance()!=null)
		{
			BattlefieldCameraScript.Instance().TriggerCameraShake();
		}
	}
	
	/// <summary>
	/// Only the first ParticleSystem under each dummy is stopped, and it is not destroyed here; a
	/// registered emitter is cleaned up by UpdateEmitters once it is no longer alive.
	/// </summary>
	public void KillEffectAtDummy(string dummyNames)
	{
		string[] effectDummyNames = dummyNames.Split(',');
		
		foreach(string eName in effectDummyNames)
		{
			Transform parent = FindDummy(eName);		
			
			//get effects
			if(parent != null)
			{	
				ParticleSystem emitter = parent.gameObject.GetComponentInChildren<ParticleSystem>();
				
				//look for particle system
				if(emitter != null)
					emitter.Stop();
			}
		}
	}
	
	public void DestroyObjectsBeneathDummy(string dummyName)
	{
		Transform dummy = FindDummy(dummyName);
		if(dummy != null)
		{
			// delete children of it
			Radical.DestroyChildren(dummy);
		}
	}

	public void ShowSpriteAtDummy(string dummyNames)
	{
		InternalShowSpriteAtDummy(dummyNames, true);
	}
	public void HideSpriteAtDummy(string dummyNames)
	{
		InternalShowSpriteAtDummy(dummyNames, false);
	}
	
	/// <summary>
	/// Animated sprites are restarted to show them or hidden through their own Show; plain sprites
	/// have their renderer toggled.
	/// </summary>
	private void InternalShowSpriteAtDummy(string dummyNames, bool bShow)
	{
		string[] ShowSpriteDummyNames = dummyNames.Split(',');
		
		foreach(string sssDummyName in ShowSpriteDummyNames)
		{
			Transform parent = FindDummy(sssDummyName);
			
			if(parent != null)
			{
				SpriteRenderer[] renderers = parent.gameObject.GetComponentsInChildren<SpriteRenderer>();
				foreach(SpriteRenderer r in renderers)
				{
					if(r != null)
					{					
						AnimatedTextureExtendedUV animRestarter = r.gameObject.GetComponent<AnimatedTextureExtendedUV>();
						if(animRestarter != null)
						{
							if(bShow)
							{
								animRestarter.Restart();
							}
							else
							{
								animRestarter.Show(false);
							}
						}
						else
						{
							r.enabled = bShow;
						}
				
					}
				}
			}
		}
	}

	public void PlaySound(string sound)
	{
		AudioController.PlayEvent(sound, this.gameObject);
		
	}
	
	/// <summary>
	/// Picks the left or right variant by ownership, e.g. "Cannon" plays "Cannon_L" on the owner's
	/// object and "Cannon_R" otherwise.
	/// </summary>
	public void PlaySoundSideSpecific(string sound)
	{
	    if(IsLocallyOwned())
		{
	        AudioController.PlayEvent((sound + "_L"), this.gameObject);
		}
		else
		{
	        AudioController.PlayEvent((sound + "_R"), this.gameObject);
		}
	}
	
	public void StopSoundSideSpecific(string sound)
	{
		if(IsLocallyOwned())
		{
	        AudioController.StopEvent((sound + "_L"), this.gameObject);
		}
		else
		{
	        AudioController.StopEvent((sound + "_R"), this.gameObject);
		}
	}
	
	private string previousLoopingSound;
	
	// Play looping sounds.  Referred to by name on the prefab.
	public void PlayLoopingSound(string sound)
	{
	    // If this sound is different from the last played looping sound, stop the old and start the new
	    if (sound != previousLoopingSound)
	    {
	        AudioController.PlayEvent(sound, this.gameObject);
	        previousLoopingSound = sound;
	    }
	}

	public void StopSound(string sound)
	{		
	    AudioController.StopEvent(sound, this.gameObject);
	}
	
	/// <summary>
	/// These bodyfall, footstep and impact helpers are no-ops until ReadyForGamePlay has found a
	/// Unit component.
	/// </summary>
	public void PlayBodyfallGround()
	{
		if(m_unitScript!=null)
		{
			m_unitScript.PlayBodyfall("_GROUND");		
		}
	}
	
	public void PlayBodyfallKnees()
	{
		if(m_unitScript!=null)
		{
			m_unitScript.PlayBodyfall("_KNEES");		
		}
	}
	
	public void PlayBodyfallStumble()
	{
		if(m_unitScript!=null)
		{
			m_unitScript.PlayBodyfall("_STUMBLE");		
		}
	}
	
	public void PlayFootstep()
	{
		if(m_unitScript!=null)
		{
			m_unitScript.PlayFootstep();		
		}
	}
	
	public void PlayBulletImpact()
	{
		if(m_unitScript!=null)
		{
			m_unitScript.PlayBulletHitSFX();		
		}
	}
	
	/// <summary>
	/// "DAMAGE" is turned into MELEE_DAMAGE or RANGED_DAMAGE from the unit's last damage type; any
	/// other damage type triggers no line.
	/// </summary>
	public void PlaySpeech(string lineId)
	{	
		if(SOVDialogueController.instance != null)
		{
			if(m_unitScript!=null)
			{
				if (lineId == "DAMAGE")
				{
					if(m_unitScript.m_previousDamageType == "MELEE")
					{
						AudioController.LogDialogue("<color=orange>TriggerLine for Damage Event: " + m_unitScript.m_previousDamageType + " Unit: " + m_unitScript+"</color>");
						SOVDialogueController.instance.TriggerLine(m_unitScript, "MELEE_DAMAGE");
					}
					else if(m_unitScript.m_previousDamageType == "RANGED")
					{
						AudioController.LogDialogue("<color=orange>TriggerLine for Damage Event: " + m_unitScript.m_previousDamageType + " Unit: " + m_unitScript+"</color>");
						SOVDialogueController.instance.TriggerLine(m_unitScript, "RANGED_DAMAGE");
					}
				}
				else
				{
					SOVDialogueController.instance.TriggerLine(m_unitScript, lineId);	
				}
			}
			else
			{
				AudioController.Warn("Tried to play speech for a unit that is NULL");
			}
		}
		else
		{
			AudioController.Error("Could not find DialogueController instance!");
		}
	}
	
	public GameObject CreateEmitter(GameObject emitterPrefab)
	{
		return CreateEmitter(gameObject, emitterPrefab);
	}

	/// <summary>
	/// Prefabs with an animated texture reuse the first such animation already under the location,
	/// restarting it; otherwise a new copy is parented at local zero with the prefab's rotation as
	/// its local rotation. A ParticleSystem on the new root is registered and played. Returns null
	/// when locationObj is null.
	/// </summary>
	protected GameObject CreateEmitter(GameObject locationObj, GameObject emitterPrefab)
	{
		if (emitterPrefab.GetComponent<AnimatedTextureExtendedUV>()!=null)
		{
			if (locationObj!=null) 
			{
				// Restart it
				AnimatedTextureExtendedUV existingUVAni = locationObj.GetComponentInChildren<AnimatedTextureExtendedUV>();
				if (existingUVAni!=null) 
				{
					existingUVAni.Restart();
					return existingUVAni.gameObject;
				}
				else // spawn new one
				{
					GameObject atUVEmitter = (GameObject)GameObject.Instantiate(emitterPrefab, Vector3.zero, locationObj.transform.rotation);	
					atUVEmitter.transform.parent		= locationObj.transform;	
					atUVEmitter.transform.localPosition = Vector3.zero;
					atUVEmitter.transform.localRotation = emitterPrefab.transform.rotation;
					return atUVEmitter;
				}
			}
		}
		else
		{
			if (locationObj!=null) 
			{
				GameObject emitter = (GameObject)GameObject.Instantiate(emitterPrefab, Vector3.zero, locationObj.transform.rotation);	
				emitter.transform.parent		= locationObj.transform;	
				emitter.transform.localPosition = Vector3.zero;
				emitter.transform.localRotation = emitterPrefab.transform.rotation;
				
				ParticleSystem em = emitter.GetComponent<ParticleSystem>();
				if(em != null)
				{
					this.emitters.Add(em);
					em.Play();
				}
				
				return emitter;
			}
		}
		return null;
	}
	
	/// <summary>
	/// The index only advances when an entry is kept, so removals do not skip the next item.
	/// Entries whose object was destroyed elsewhere are dropped; finished ones are dropped and
	/// their GameObject destroyed.
	/// </summary>
	protected void UpdateEmitters()
	{
		int index = 0;
		while(index < emitters.Count)
		{
			if(emitters[index] == null)
			{
				emitters.RemoveAt(index);
			}
			else if(!emitters[index].IsAlive())
			{
				GameObject go = emitters[index].gameObject;
				emitters.RemoveAt(index);
				Destroy(go);
			}
			else
			{
				index ++;
			}
		}
	}
	
	/// <summary>
	/// Only objects with a ParticleSystem on their root are unregistered and destroyed; anything
	/// else passed in is left untouched.
	/// </summary>
	protected void RemoveEmitter(GameObject emitter)
	{
		if(emitter != null)
		{
			if(emitter.GetComponent<ParticleSystem>() != null)
			{
				emitters.Remove(emitter.GetComponent<ParticleSystem>());
				Destroy(emitter);
			}
		}
	}
	
	public virtual GameObject GetBulletTrailPrefab()
	{
		return m_bulletTrailPrefab;
	}

	/// <summary>
	/// Touches the hologram only when its active state actually changes; a missing hologram is
	/// ignored.
	/// </summary>
	protected void UpdateHoloState(bool bEnable)
	{
		if(m_constructionHolo!=null && m_constructionHolo.activeSelf!=bEnable)
			m_constructionHolo.SetActive(bEnable);
	}
	
	public GameObject m_bulletTrailPrefab = null;
	public GameObject m_constructionHolo;
	
	/// <summary>
	/// Forces IsLocallyOwned to false, which also selects the "_R" side-specific sounds.
	/// </summary>
	public bool bTestObject = false;
	
	public PlayerData player = null;
	public LaneScript lane = null;
	/// <summary>
	/// Created in NetworkInit only for multiplayer games; IsNetworkAuthority reads its ownership
	/// once networking is enabled.
	/// </summary>
	protected NetworkView m_scriptSyncView;
}
