// scene_void, the boot scene: Game and the managers that live for the whole run, under Game's object
// (which Game keeps across scene loads), in the order their Awakes need.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Called through the scene_void registration in Scenes.Register. Every object it makes hangs
    /// under root, which is passed as the parent to each later Build call.
    /// </summary>
    private static void BuildVoid()
    {
        GameObject root = Build.Obj("Game", null);
        root.AddComponent<Game>();

        FactionManager factions = Build.Add<FactionManager>("FactionManager", root);
        factions.textFile = Build.Text("InitialFactions");
        LevelDefinitionManager levels = Build.Add<LevelDefinitionManager>("LevelDefinitionManager", root);
        levels.textFiles = new TextAsset[] { Build.Text("MultiplayerLevels") };
        TipManager tips = Build.Add<TipManager>("TipManager", root);
        tips.generalTipDefine = "GENERAL";
        tips.generalTipCount = 3;
        // Each faction tip uses the upper-cased faction name as its define and a count of two. For
        // example, "DarkAngels" gives "DARKANGELS" and 2, while the general tips use "GENERAL"
        // with three.
        tips.factionTips = new TipManager.FactionTip[] { Tip("DarkAngels"), Tip("Orks"), Tip("ImpG") };

        Build.Add<NetworkController>("NetworkController", root);
        // The NetworkView goes on the same object as the NetworkSyncer component, reached through
        // the component's gameObject.
        Build.Add<NetworkSyncer>("NetworkSyncer", root).gameObject.AddComponent<NetworkView>();
        Build.Add<PackMan>("PackMan", root);
        Build.Add<OnlineServices>("OnlineServices", root).gameObject.AddComponent<SocialProfile>();
        Build.Add<InputController>("InputController", root);
        Build.Add<TutorialManager>("TutorialManager", root);
        Build.Add<XPBooster>("XPBooster", root);

        GameObject audio = Build.Obj("Audio", root);
        Group(Build.Obj("SFX", audio), "SFX");
        // Group returns its argument. That lets MUSIC be tagged and also kept as the parent of
        // BattleMusic, which is tagged MUSIC as well.
        GameObject music = Group(Build.Obj("MUSIC", audio), "MUSIC");
        BattleMusicController battleMusic = Group(Build.Obj("BattleMusic", music), "MUSIC").AddComponent<BattleMusicController>();
        // The field is named by a string, so renaming it in BattleMusicController needs the same
        // change here.
        Engine.KeepNull(battleMusic, "m_currentlyPlayingLoop");
        BattleMusic(battleMusic);
        Group(Build.Obj("SPEECH", audio), "SPEECH");
        // SOVAudioController is added to Audio only after its SFX, MUSIC and SPEECH children
        // exist.
        audio.AddComponent<SOVAudioController>();

        Build.Add<FrontEndController>("FrontEndController", root);
        ControllerLoadScreen loadScreen = Build.Add<ControllerLoadScreen>("ControllerLoadScreen", root);
        loadScreen.m_factionAtlasLoader = loadScreen.gameObject.AddComponent<FactionAtlasLoader>();
        // inputLoadPanelRef must be set first, because the next call passes it to Build.Button.
        loadScreen.inputLoadPanelRef = Build.Obj("InputLoadPanel", loadScreen.gameObject);
        loadScreen.continueButton = Build.Button("ContinueButton", loadScreen.inputLoadPanelRef, loadScreen.gameObject, "ActivateNewScene");
        loadScreen.hintTextbox = Build.Label("Hint", loadScreen.gameObject);
    }

    private static TipManager.FactionTip Tip(string faction)
    {
        TipManager.FactionTip tip = new TipManager.FactionTip();
        tip.faction = faction;
        tip.tipDefine = faction.ToUpper();
        tip.tipCount = 2;
        return tip;
    }

    private static GameObject Group(GameObject go, string group)
    {
        go.AddComponent<AudioGroupComponent>().m_groupName = group;
        return go;
    }
}
