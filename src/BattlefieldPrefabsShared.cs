/*
 * Loads twelve asset references in Start regardless of faction and unloads the same twelve in
 * OnDestroy. Start asserts that PackMan reports all packs downloaded, calls LoadAsset on each
 * reference, then calls ControllerLoadScreen.RemovePendingAssetRefAsyncLoad.
 */
using UnityEngine;

public class BattlefieldPrefabsShared : MonoBehaviour 
{
	public AssetReference PrefabBuildingSlotRef;
	public AssetReference PrefabLanePulseRef;
	public AssetReference PrefabConstructionDustRef;
	public AssetReference PrefabConstructionDustInstantRef;
	public AssetReference PrefabBloodSplatterRef;
	public AssetReference PrefabBulletsMissRef;
	public AssetReference PrefabBulletsHitRef;
	public AssetReference PrefabGunFlashRef;
	public AssetReference PrefabExplosionRef;
	public AssetReference PrefabTutorialHighlightRef;
	public AssetReference PrefabArmourBreakRef;
	public AssetReference PrefabFrenzyRef;

	void Start() 
	{	
		// Every load below assumes that PackMan reports all packs downloaded.
		DebugOut.Assert(PackMan.Instance.AllPacksDownloaded());

		PrefabBuildingSlotRef.LoadAsset();
		PrefabLanePulseRef.LoadAsset();
		PrefabConstructionDustRef.LoadAsset();
		PrefabConstructionDustInstantRef.LoadAsset();
		PrefabBloodSplatterRef.LoadAsset();
		PrefabBulletsMissRef.LoadAsset();
		PrefabBulletsHitRef.LoadAsset();
		PrefabGunFlashRef.LoadAsset();
		PrefabExplosionRef.LoadAsset();
		PrefabTutorialHighlightRef.LoadAsset();
		PrefabArmourBreakRef.LoadAsset();
		PrefabFrenzyRef.LoadAsset();

		// Called on every Start, unlike in the per-faction holders, where the call depends on a
		// faction match.
		ControllerLoadScreen.Instance.RemovePendingAssetRefAsyncLoad();
	}
	
	/// <summary>
	/// There is no Loaded flag or faction test here; all twelve references are unloaded without any
	/// condition.
	/// </summary>
	void OnDestroy() 
	{
		PrefabBuildingSlotRef.UnloadAsset();
		PrefabLanePulseRef.UnloadAsset();
		PrefabConstructionDustRef.UnloadAsset();
		PrefabConstructionDustInstantRef.UnloadAsset();
		PrefabBloodSplatterRef.UnloadAsset();
		PrefabBulletsMissRef.UnloadAsset();
		PrefabBulletsHitRef.UnloadAsset();
		PrefabGunFlashRef.UnloadAsset();
		PrefabExplosionRef.UnloadAsset();
		PrefabTutorialHighlightRef.UnloadAsset();
		PrefabArmourBreakRef.UnloadAsset();
		PrefabFrenzyRef.UnloadAsset();
	}	
}
