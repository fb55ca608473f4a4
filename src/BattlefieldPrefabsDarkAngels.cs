/*
 * Loads a fixed set of asset references when either battlefield player's faction matches
 * m_factionID, and unloads the same set on destruction. Start asserts that PackMan reports every
 * pack downloaded, calls LoadAsset on each reference, calls
 * ControllerLoadScreen.RemovePendingAssetRefAsyncLoad, then sets Loaded. OnDestroy repeats the
 * faction test and, if it passes, calls UnloadAsset on each reference and clears Loaded. When no
 * ControllerBattlefield exists or neither faction matches, the component loads nothing and Loaded
 * stays false.
 */
using UnityEngine;

public class BattlefieldPrefabsDarkAngels : MonoBehaviour 
{
	/// <summary>
	/// Compared with DerivedFactionID of both players using C# string equality, which is exact and
	/// case-sensitive.
	/// </summary>
	public string m_factionID;

	/// <summary>
	/// True only between a matching Start and OnDestroy; it is set once the LoadAsset calls have
	/// returned, and only this class can change it.
	/// </summary>
	public bool Loaded { get; private set; }
	
	// buildings
	public AssetReference PrefabBuildingHyperiosRef;
	public AssetReference PrefabBuildingDropPodRef;
	public AssetReference PrefabBuildingStormravenRef;
	public AssetReference PrefabBuildingRhinoRef;
	public AssetReference PrefabBuildingBannerDarkAngelsRef;
	public AssetReference PrefabCardRef;
	// units
	public AssetReference PrefabUnitWallRef;
	public AssetReference PrefabBikeUnitRef;
	public AssetReference PrefabBelialUnitRef;
	public AssetReference PrefabAssaultMarineUnitRef;
	public AssetReference PrefabAssaultMarineUnitPlasmaRef;
	public AssetReference PrefabTacticalMarineUnitRef;
	public AssetReference PrefabTacticalMarineUnitPlasmaRef;
	public AssetReference PrefabDevastatorMarineUnitRef;
	public AssetReference PrefabDevastatorMarineUnitPlasmaRef;
	public AssetReference PrefabUnitTowerRef;
	public AssetReference PrefabLibrarianUnitRef;
	public AssetReference PrefabTerminatorMarineUnitRef;
	public AssetReference PrefabDreadnoughtUnitRef;

	// powers
	public AssetReference PrefabAbilityAuraRef;
	public AssetReference PrefabFTEWaveRef;
	public AssetReference PrefabArmourBreakWaveRef;
	public AssetReference PrefabFrenzyWaveRef;
	
	// grenades
	public AssetReference PrefabGrenadeFragRef;
	public AssetReference PrefabGrenadeFragExplosionRef;
	public AssetReference PrefabGrenadeKrakRef;
	public AssetReference PrefabGrenadeKrakExplosionRef;
	public AssetReference PrefabGrenadeMeltaRef;
	public AssetReference PrefabGrenadeMeltaExplosionRef;
	public AssetReference PrefabGrenadeStasisRef;

	// signums
	public AssetReference PrefabSignumBolterRef;
	public AssetReference PrefabSignumPlasmaRef;
	
	public AssetReference PrefabSignumPlasmaBallRef;
	
	// auras
	public AssetReference PrefabAuraTacticalRef;
	public AssetReference PrefabAuraAssaultRef;
	public AssetReference PrefabAuraDevastatorRef;
	
	// terminator gauntlet
	public AssetReference PrefabDominateBeginFXRef;
	public AssetReference PrefabDominateBeamFXRef;
	public AssetReference PrefabDominateEndFXRef;
	
	/// <summary>
	/// These three references sit outside any group but are loaded and unloaded like the rest.
	/// </summary>
	public AssetReference PrefabInfernoRef;
	
	public AssetReference PrefabTelekineDomeRef;

	public AssetReference PrefabEffectFlamethrowerRef;

	void Start() 
	{
		// Without a ControllerBattlefield nothing loads, and this component makes no call to
		// ControllerLoadScreen.
		if(ControllerBattlefield.Instance!=null)
		{
			// One matching player is enough, so a match where both players use this faction still
			// loads each reference just once.
			if(ControllerBattlefield.Instance.player1.faction.DerivedFactionID == m_factionID ||
			   ControllerBattlefield.Instance.player2.faction.DerivedFactionID == m_factionID)
			{

				// The loads below assume that PackMan already has every pack downloaded.
				DebugOut.Assert(PackMan.Instance.AllPacksDownloaded());
				
				// All 42 reference fields declared above are loaded here, one call each, so a new
				// field needs a line here and a matching UnloadAsset line in OnDestroy.
				PrefabBuildingHyperiosRef.LoadAsset();
				PrefabBuildingDropPodRef.LoadAsset();
				PrefabBuildingStormravenRef.LoadAsset();
				PrefabBuildingRhinoRef.LoadAsset();
				PrefabBuildingBannerDarkAngelsRef.LoadAsset();
				PrefabCardRef.LoadAsset();
				PrefabUnitWallRef.LoadAsset();
				PrefabBikeUnitRef.LoadAsset();
				PrefabBelialUnitRef.LoadAsset();
				PrefabAssaultMarineUnitRef.LoadAsset();
				PrefabAssaultMarineUnitPlasmaRef.LoadAsset();
				PrefabTacticalMarineUnitRef.LoadAsset();
				PrefabTacticalMarineUnitPlasmaRef.LoadAsset();
				PrefabDevastatorMarineUnitRef.LoadAsset();
				PrefabDevastatorMarineUnitPlasmaRef.LoadAsset();
				PrefabUnitTowerRef.LoadAsset();
				PrefabLibrarianUnitRef.LoadAsset();
				PrefabTerminatorMarineUnitRef.LoadAsset();
				PrefabDreadnoughtUnitRef.LoadAsset();
				PrefabAbilityAuraRef.LoadAsset();
				PrefabFTEWaveRef.LoadAsset();
				PrefabArmourBreakWaveRef.LoadAsset();
				PrefabFrenzyWaveRef.LoadAsset();
				PrefabGrenadeFragRef.LoadAsset();
				PrefabGrenadeFragExplosionRef.LoadAsset();
				PrefabGrenadeKrakRef.LoadAsset();
				PrefabGrenadeKrakExplosionRef.LoadAsset();
				PrefabGrenadeMeltaRef.LoadAsset();
				PrefabGrenadeMeltaExplosionRef.LoadAsset();
				PrefabGrenadeStasisRef.LoadAsset();
				PrefabSignumBolterRef.LoadAsset();
				PrefabSignumPlasmaRef.LoadAsset();
				PrefabSignumPlasmaBallRef.LoadAsset();
				PrefabAuraAssaultRef.LoadAsset();
				PrefabAuraTacticalRef.LoadAsset();
				PrefabAuraDevastatorRef.LoadAsset();
				PrefabEffectFlamethrowerRef.LoadAsset();
				PrefabDominateBeginFXRef.LoadAsset();
				PrefabDominateBeamFXRef.LoadAsset();
				PrefabDominateEndFXRef.LoadAsset();
				PrefabInfernoRef.LoadAsset();
				PrefabTelekineDomeRef.LoadAsset();

				// Reached only after every LoadAsset call has been issued and only in the
				// matching-faction branch, so each matching component makes this call once per
				// Start.
				ControllerLoadScreen.Instance.RemovePendingAssetRefAsyncLoad();

				Loaded = true;
			}
		}
	}
	
	void OnDestroy() 
	{
		// The faction test is evaluated again at destruction instead of reading Loaded, so
		// unloading happens only if ControllerBattlefield still exists and still reports a
		// matching faction at that moment.
		if(ControllerBattlefield.Instance!=null)
		{
			if(ControllerBattlefield.Instance.player1.faction.DerivedFactionID == m_factionID ||
			   ControllerBattlefield.Instance.player2.faction.DerivedFactionID == m_factionID)
			{
				// Unloads the same 42 references that Start loaded, though the three aura lines
				// appear in a different order.
				PrefabBuildingHyperiosRef.UnloadAsset();
				PrefabBuildingDropPodRef.UnloadAsset();
				PrefabBuildingStormravenRef.UnloadAsset();
				PrefabBuildingRhinoRef.UnloadAsset();
				PrefabBuildingBannerDarkAngelsRef.UnloadAsset();
				PrefabCardRef.UnloadAsset();
				PrefabUnitWallRef.UnloadAsset();
				PrefabBikeUnitRef.UnloadAsset();
				PrefabBelialUnitRef.UnloadAsset();
				PrefabAssaultMarineUnitRef.UnloadAsset();
				PrefabAssaultMarineUnitPlasmaRef.UnloadAsset();
				PrefabTacticalMarineUnitRef.UnloadAsset();
				PrefabTacticalMarineUnitPlasmaRef.UnloadAsset();
				PrefabDevastatorMarineUnitRef.UnloadAsset();
				PrefabDevastatorMarineUnitPlasmaRef.UnloadAsset();
				PrefabUnitTowerRef.UnloadAsset();
				PrefabLibrarianUnitRef.UnloadAsset();
				PrefabTerminatorMarineUnitRef.UnloadAsset();
				PrefabDreadnoughtUnitRef.UnloadAsset();
				PrefabAbilityAuraRef.UnloadAsset();
				PrefabFTEWaveRef.UnloadAsset();
				PrefabArmourBreakWaveRef.UnloadAsset();
				PrefabFrenzyWaveRef.UnloadAsset();
				PrefabGrenadeFragRef.UnloadAsset();
				PrefabGrenadeFragExplosionRef.UnloadAsset();
				PrefabGrenadeKrakRef.UnloadAsset();
				PrefabGrenadeKrakExplosionRef.UnloadAsset();
				PrefabGrenadeMeltaRef.UnloadAsset();
				PrefabGrenadeMeltaExplosionRef.UnloadAsset();
				PrefabGrenadeStasisRef.UnloadAsset();
				PrefabSignumBolterRef.UnloadAsset();
				PrefabSignumPlasmaRef.UnloadAsset();
				PrefabSignumPlasmaBallRef.UnloadAsset();
				PrefabAuraTacticalRef.UnloadAsset();
				PrefabAuraAssaultRef.UnloadAsset();
				PrefabAuraDevastatorRef.UnloadAsset();
				PrefabEffectFlamethrowerRef.UnloadAsset();
				PrefabDominateBeginFXRef.UnloadAsset();
				PrefabDominateBeamFXRef.UnloadAsset();
				PrefabDominateEndFXRef.UnloadAsset();
				PrefabInfernoRef.UnloadAsset();
				PrefabTelekineDomeRef.UnloadAsset();
				
				// Cleared only inside the matching branch, so a skipped unload leaves Loaded as it
				// was.
				Loaded = false;
			}
		}
	}	
}
