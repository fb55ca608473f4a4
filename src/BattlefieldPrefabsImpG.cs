/*
 * Loads this faction's prefab references when either player's faction has a DerivedFactionID equal
 * to m_factionID, and unloads them on destruction, following the same Start/OnDestroy pattern as
 * the other per-faction prefab holders. Start asserts that PackMan has all packs, calls LoadAsset
 * on all 29 references, calls ControllerLoadScreen.RemovePendingAssetRefAsyncLoad and sets Loaded.
 * OnDestroy repeats the faction test before unloading and clearing Loaded.
 */
using UnityEngine;

public class BattlefieldPrefabsImpG : MonoBehaviour 
{
	public string m_factionID;
	
	/// <summary>
	/// Set true only after a matching Start and back to false only by a matching OnDestroy; other
	/// classes can read it but not write it.
	/// </summary>
	public bool Loaded { get; private set; }
	
	// buildings
	public AssetReference PrefabBuildingVoxRef;
	public AssetReference PrefabBuildingBunkerRef;
	public AssetReference PrefabBuildingValkyrieRef;
	public AssetReference PrefabBuildingBastionRef;
	public AssetReference PrefabBuildingBannerImpGRef;
	public AssetReference PrefabCardRef;
	// units
	public AssetReference PrefabUnitWallRef;
	public AssetReference PrefabLemanRussUnitRef;
	public AssetReference PrefabOfficerChainswordUnitRef;
	public AssetReference PrefabOfficerPowerswordUnitRef;
	public AssetReference PrefabGuardsmanUnitRef;
	public AssetReference PrefabGuardsmanSergeantUnitRef;
	public AssetReference PrefabScionUnitRef;
	public AssetReference PrefabScionVolleyGunUnitRef;
	public AssetReference PrefabUnitAegisRef;
	
	// special ability(ies)
	public AssetReference PrefabDeathStrikeEffectRef;
	public AssetReference PrefabDeathStrikeMissileRef;
	public AssetReference PrefabAuraSergeantRef;
	public AssetReference PrefabAbilityAuraRef;
	public AssetReference PrefabStormShardRef;
	/// <summary>
	/// PrefabFireOnMyTargetFX, PrefabSignOfTheEmperor and PrefabRefractorShieldHit lack the Ref
	/// suffix but are loaded and unloaded like every other reference.
	/// </summary>
	public AssetReference PrefabFireOnMyTargetFX;
	public AssetReference PrefabAbilityAuraRussRef;


	public AssetReference PrefabSignOfTheEmperor;
	public AssetReference PrefabRefractorShieldHit;

	public AssetReference PrefabCannonShellRef;

	// grenades 
	public AssetReference PrefabGrenadeFragRef;
	public AssetReference PrefabGrenadeFragExplosionRef;
	public AssetReference PrefabGrenadeKrakRef;
	public AssetReference PrefabGrenadeKrakExplosionRef;

	void Start() 
	{
		// No ControllerBattlefield means no loads, no load-screen call, and Loaded left false.
		if(ControllerBattlefield.Instance!=null)
		{
			// String equality here is exact and case-sensitive; one matching player suffices, so
			// two players of this faction still load each reference once.
			if(ControllerBattlefield.Instance.player1.faction.DerivedFactionID == m_factionID ||
			   ControllerBattlefield.Instance.player2.faction.DerivedFactionID == m_factionID)
				{
			
				// Every load below assumes PackMan already reports all packs downloaded.
				DebugOut.Assert(PackMan.Instance.AllPacksDownloaded());
				
				PrefabBuildingVoxRef.LoadAsset();
				PrefabBuildingBunkerRef.LoadAsset();
				PrefabBuildingValkyrieRef.LoadAsset();
				PrefabBuildingBastionRef.LoadAsset();
				PrefabBuildingBannerImpGRef.LoadAsset();
				PrefabCardRef.LoadAsset();
				PrefabUnitWallRef.LoadAsset();
				PrefabLemanRussUnitRef.LoadAsset();
				PrefabOfficerChainswordUnitRef.LoadAsset();
				PrefabOfficerPowerswordUnitRef.LoadAsset();
				PrefabGuardsmanUnitRef.LoadAsset();
				PrefabGuardsmanSergeantUnitRef.LoadAsset();
				// The call order follows neither the declarations nor OnDestroy, so when adding a
				// reference keep the two lists matching by content.
				PrefabRefractorShieldHit.LoadAsset();
				PrefabScionUnitRef.LoadAsset();
				PrefabScionVolleyGunUnitRef.LoadAsset();
				PrefabUnitAegisRef.LoadAsset();
				PrefabCannonShellRef.LoadAsset();
				PrefabFireOnMyTargetFX.LoadAsset();
				PrefabAbilityAuraRussRef.LoadAsset();
				PrefabAbilityAuraRef.LoadAsset();
				PrefabStormShardRef.LoadAsset();
				PrefabDeathStrikeEffectRef.LoadAsset();
				PrefabDeathStrikeMissileRef.LoadAsset();
				PrefabSignOfTheEmperor.LoadAsset();
				PrefabGrenadeFragRef.LoadAsset();
				PrefabGrenadeFragExplosionRef.LoadAsset();
				PrefabGrenadeKrakRef.LoadAsset();
				PrefabGrenadeKrakExplosionRef.LoadAsset();
				PrefabAuraSergeantRef.LoadAsset();

				// Called once, after all 29 loads are issued, and only when the faction matched.
				ControllerLoadScreen.Instance.RemovePendingAssetRefAsyncLoad();

				Loaded = true;
			}
		}
	}
	
	void OnDestroy() 
	{
		if(ControllerBattlefield.Instance!=null)
		{
			// Re-evaluates the faction test instead of checking Loaded, so unloading depends on
			// ControllerBattlefield still existing when this object is destroyed.
			if(ControllerBattlefield.Instance.player1.faction.DerivedFactionID == m_factionID ||
				   ControllerBattlefield.Instance.player2.faction.DerivedFactionID == m_factionID)
			{
				PrefabBuildingVoxRef.UnloadAsset();
				PrefabBuildingBunkerRef.UnloadAsset();
				PrefabBuildingValkyrieRef.UnloadAsset();
				PrefabBuildingBastionRef.UnloadAsset();
				PrefabBuildingBannerImpGRef.UnloadAsset();
				PrefabCardRef.UnloadAsset();
				PrefabUnitWallRef.UnloadAsset();
				PrefabLemanRussUnitRef.UnloadAsset();
				PrefabOfficerChainswordUnitRef.UnloadAsset();
				PrefabOfficerPowerswordUnitRef.UnloadAsset();
				PrefabGuardsmanUnitRef.UnloadAsset();
				PrefabGuardsmanSergeantUnitRef.UnloadAsset();
				PrefabScionUnitRef.UnloadAsset();
				PrefabScionVolleyGunUnitRef.UnloadAsset();
				PrefabUnitAegisRef.UnloadAsset();
				PrefabCannonShellRef.UnloadAsset();
				PrefabFireOnMyTargetFX.UnloadAsset();
				PrefabAbilityAuraRussRef.UnloadAsset();
				PrefabAbilityAuraRef.UnloadAsset();
				PrefabStormShardRef.UnloadAsset();
				PrefabDeathStrikeEffectRef.UnloadAsset();
				PrefabDeathStrikeMissileRef.UnloadAsset();
				PrefabSignOfTheEmperor.UnloadAsset();
				PrefabGrenadeFragRef.UnloadAsset();
				PrefabGrenadeFragExplosionRef.UnloadAsset();
				PrefabGrenadeKrakRef.UnloadAsset();
				PrefabGrenadeKrakExplosionRef.UnloadAsset();
				PrefabAuraSergeantRef.UnloadAsset();
				PrefabRefractorShieldHit.UnloadAsset();

				// Cleared only inside the matching branch; a skipped unload leaves Loaded
				// unchanged.
				Loaded = false;
			}
		}
	}	
}
