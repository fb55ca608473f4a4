/*
 * Loads this faction's prefab references when either battlefield player's faction has a
 * DerivedFactionID equal to m_factionID, and calls UnloadAsset on its unload list on destruction.
 * Start asserts that PackMan reports all packs downloaded, calls LoadAsset on each of 34
 * references, calls ControllerLoadScreen.RemovePendingAssetRefAsyncLoad and sets Loaded. OnDestroy
 * re-runs the same faction test before unloading and clearing Loaded. If ControllerBattlefield is
 * missing or no player matches, nothing is loaded and Loaded stays false.
 */
using UnityEngine;

public class BattlefieldPrefabsOrks : MonoBehaviour 
{
	/// <summary>
	/// Matched against both players' DerivedFactionID with exact, case-sensitive string equality.
	/// </summary>
	public string m_factionID;

	/// <summary>
	/// Readable by any class but set only here, true after a matching Start and false after a
	/// matching OnDestroy.
	/// </summary>
	public bool Loaded { get; private set; }
	
	// buildings
	public AssetReference PrefabBuildingMoonCampRef;
	public AssetReference PrefabBuildingWarbossHutRef;
	public AssetReference PrefabBuildingMekShopRef;
	public AssetReference PrefabBuildingWeirdboyTowerRef;
	public AssetReference PrefabBuildingBannerOrksRef;
	public AssetReference PrefabCardRef;
	// units
	public AssetReference PrefabUnitWallRef;
	public AssetReference PrefabUnitTrukk1Ref;
	public AssetReference PrefabUnitTrukk2Ref;
	public AssetReference PrefabGhazghkullUnitRef;

	/// <summary>
	/// These eight fields cover every combination of PowerKlaw, Shoota and Armour in their names,
	/// from none to all three.
	/// </summary>
	public AssetReference PrefabUnitOrkRef;
	public AssetReference PrefabUnitOrkPowerKlawRef;
	public AssetReference PrefabUnitOrkShootaRef;
	public AssetReference PrefabUnitOrkArmourRef;
	public AssetReference PrefabUnitOrkPowerKlawShootaRef;
	public AssetReference PrefabUnitOrkPowerKlawArmourRef;
	public AssetReference PrefabUnitOrkShootaArmourRef;
	public AssetReference PrefabUnitOrkPowerKlawShootaArmourRef;

	public AssetReference PrefabUnitNobRef;

	// powers
	public AssetReference PrefabAbilityAuraRef;
	public AssetReference PrefabAbilityAuraTrukkRef;

	public AssetReference PrefabUnitSquigRef;
	public AssetReference PrefabUnitSquiggothRef;
	public AssetReference PrefabUnitGretchinRef;
	public AssetReference PrefabRigOrkRegularRef;
	public AssetReference PrefabRigOrkArmouredRef;

	public AssetReference PrefabGrenadeStikkBombRef;
	public AssetReference PrefabSquigExplodeRef;
	public AssetReference PrefabSquigYaRef;
	public AssetReference PrefabFrazzleFXRef;
	public AssetReference PrefabFrazzle_ZapFXRef;
	public AssetReference PrefabZzapFXRef;
	public AssetReference PrefabWeirdWaaghFXRef;

	public AssetReference PrefabRokkitRef;
	
	void Start() 
	{
		// Without a ControllerBattlefield the component does nothing at all, including the
		// load-screen call.
		if(ControllerBattlefield.Instance!=null)
		{
			// One matching player suffices, so when both players share this faction each reference
			// is still loaded once.
			if(ControllerBattlefield.Instance.player1.faction.DerivedFactionID == m_factionID ||
			   ControllerBattlefield.Instance.player2.faction.DerivedFactionID == m_factionID)
			{
				// The loads below assume PackMan reports every pack downloaded.
				DebugOut.Assert(PackMan.Instance.AllPacksDownloaded());
								
				// Calls LoadAsset on each of the 34 reference fields declared above, one call
				// apiece.
				PrefabBuildingMoonCampRef.LoadAsset();
				PrefabBuildingWarbossHutRef.LoadAsset();
				PrefabBuildingMekShopRef.LoadAsset();
				PrefabBuildingWeirdboyTowerRef.LoadAsset();
				PrefabBuildingBannerOrksRef.LoadAsset();
				PrefabCardRef.LoadAsset();
				PrefabUnitWallRef.LoadAsset();
				PrefabUnitTrukk1Ref.LoadAsset();
				PrefabUnitTrukk2Ref.LoadAsset();
				PrefabGhazghkullUnitRef.LoadAsset();
				PrefabUnitOrkRef.LoadAsset();
				PrefabUnitOrkPowerKlawRef.LoadAsset();
				PrefabUnitOrkShootaRef.LoadAsset();
				PrefabUnitOrkArmourRef.LoadAsset();
				PrefabUnitOrkPowerKlawShootaRef.LoadAsset();
				PrefabUnitOrkPowerKlawArmourRef.LoadAsset();
				PrefabUnitOrkShootaArmourRef.LoadAsset();
				PrefabUnitOrkPowerKlawShootaArmourRef.LoadAsset();
				PrefabUnitNobRef.LoadAsset();
				PrefabAbilityAuraRef.LoadAsset();
				PrefabAbilityAuraTrukkRef.LoadAsset();
				PrefabUnitSquigRef.LoadAsset();
				PrefabUnitSquiggothRef.LoadAsset();
				PrefabUnitGretchinRef.LoadAsset();
				PrefabRigOrkRegularRef.LoadAsset();
				PrefabRigOrkArmouredRef.LoadAsset();
				PrefabGrenadeStikkBombRef.LoadAsset();
				PrefabSquigExplodeRef.LoadAsset();
				PrefabSquigYaRef.LoadAsset();
				PrefabFrazzleFXRef.LoadAsset();
				PrefabFrazzle_ZapFXRef.LoadAsset();
				PrefabZzapFXRef.LoadAsset();
				PrefabWeirdWaaghFXRef.LoadAsset();
				PrefabRokkitRef.LoadAsset();

				// Made once per matching Start, only after every load has been issued.
				ControllerLoadScreen.Instance.RemovePendingAssetRefAsyncLoad();
				Loaded = true;
			}
		}
	}
	
	void OnDestroy() 
	{
		if(ControllerBattlefield.Instance!=null)
		{
			// The faction test is checked again at destruction, not Loaded, so unloading needs
			// ControllerBattlefield to exist at that point.
			if(ControllerBattlefield.Instance.player1.faction.DerivedFactionID == m_factionID ||
			   ControllerBattlefield.Instance.player2.faction.DerivedFactionID == m_factionID)
			{
				// When adding a reference field, add it both to Start and to this unload list.
				PrefabBuildingMoonCampRef.UnloadAsset();
				PrefabBuildingWarbossHutRef.UnloadAsset();
				PrefabBuildingMekShopRef.UnloadAsset();
				PrefabBuildingWeirdboyTowerRef.UnloadAsset();
				PrefabBuildingBannerOrksRef.UnloadAsset();
				PrefabCardRef.UnloadAsset();
				PrefabUnitWallRef.UnloadAsset();
				PrefabUnitTrukk1Ref.UnloadAsset();
				PrefabUnitTrukk2Ref.UnloadAsset();
				PrefabGhazghkullUnitRef.UnloadAsset();
				PrefabUnitOrkRef.UnloadAsset();
				PrefabUnitOrkPowerKlawRef.UnloadAsset();
				PrefabUnitOrkShootaRef.UnloadAsset();
				PrefabUnitOrkArmourRef.UnloadAsset();
				PrefabUnitOrkPowerKlawShootaRef.UnloadAsset();
				PrefabUnitOrkPowerKlawArmourRef.UnloadAsset();
				PrefabUnitOrkShootaArmourRef.UnloadAsset();
				PrefabUnitOrkPowerKlawShootaArmourRef.UnloadAsset();
				PrefabUnitNobRef.UnloadAsset();
				PrefabAbilityAuraRef.UnloadAsset();
				PrefabAbilityAuraTrukkRef.UnloadAsset();
				PrefabUnitSquigRef.UnloadAsset();
				PrefabUnitSquiggothRef.UnloadAsset();
				PrefabUnitGretchinRef.UnloadAsset();
				PrefabGrenadeStikkBombRef.UnloadAsset();
				PrefabSquigExplodeRef.UnloadAsset();
				PrefabSquigYaRef.UnloadAsset();
				PrefabFrazzleFXRef.UnloadAsset();
				PrefabFrazzle_ZapFXRef.UnloadAsset();
				PrefabZzapFXRef.UnloadAsset();
				PrefabWeirdWaaghFXRef.UnloadAsset();
				PrefabRokkitRef.UnloadAsset();
				
				// Only reached in the matching branch, so a skipped unload leaves Loaded
				// unchanged.
				Loaded = false;
			}
		}
	}	
}
