// scene_battlefield, loaded over an environment scene: the five lanes with their plots, the card slots, the
// battle interface with the panels the game takes components from, the prefabs object naming each faction's
// assets, the main camera and the controllers. The environment scenes hold the ground (Environment).
// Lanes lie along x (-16..16), lane i centred at z = -8 + 4i, as ControllerBattlefield.GetLaneFromPos has them;
// the plots sit at both ends; the camera looks down on the middle; the interface is in screen pixels.
using UnityEngine;

public static partial class Scenes
{
    private const int LaneCount = 5;
    private const int CardSlotCount = 9;
    private const float PlotX = 18f;
    public const int InterfaceLayer = 5;

    static partial void RegisterBattlefield()
    {
        Engine.RegisterScene("scene_battlefield", BuildBattlefield);
        Engine.RegisterScene("scene_urban_environment", BuildEnvironment);
        Engine.RegisterScene("scene_jungle_environment", BuildEnvironment);
    }

    // The ground: taps that hit no lane, plot or unit land on it.
    private static void BuildEnvironment()
    {
        GameObject ground = Build.Obj("Ground", null);
        ground.transform.position = new Vector3(0f, -1f, 0f);
        ground.AddComponent<BoxCollider>().size = new Vector3(60f, 1f, 40f);
        ground.AddComponent<Environment>();
    }

    private static void BuildBattlefield()
    {
        GameObject camera = Build.Obj("Main Camera", null);
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 100f, 0f);
        camera.AddComponent<Camera>();

        PrefabsObject();
        Build.Add<ControllerCommand>("ControllerCommand", null);

        ControllerBattlefield controller = Build.Add<ControllerBattlefield>("ControllerBattlefield", null);
        controller.lanes = new LaneScript[LaneCount];
        controller.leftBuildings = new GameObject[LaneCount];
        controller.rightBuildings = new GameObject[LaneCount];
        GameObject lanes = Build.Obj("Lanes", null);
        for (int i = 0; i < LaneCount; i++)
        {
            LaneScript lane = Build.Add<LaneScript>("Lane" + i, lanes);
            lane.transform.position = new Vector3(0f, 0f, -8f + 4f * i);
            lane.gameObject.AddComponent<BoxCollider>().size = new Vector3(32f, 0.1f, 4f);
            controller.lanes[i] = lane;
            controller.leftBuildings[i] = Plot("PlotLeft" + i, lanes, lane, -PlotX);
            controller.rightBuildings[i] = Plot("PlotRight" + i, lanes, lane, PlotX);
        }

        Interface(controller);
    }

    // A building plot of the scene, on its lane's end (its side is taken from its x).
    private static GameObject Plot(string name, GameObject parent, LaneScript lane, float x)
    {
        GameObject go = Prefabs.Plot();
        go.name = name;
        go.transform.parent = parent.transform;
        go.transform.position = new Vector3(x, 0f, lane.transform.position.z);
        go.GetComponent<BuildingPlot>().lane = lane;
        return go;
    }

    private static void PrefabsObject()
    {
        GameObject go = Build.Obj("BattlefieldPrefabs", null);
        AssetFields(go.AddComponent<BattlefieldPrefabsShared>());
        AssetFields(go.AddComponent<BattlefieldPrefabsDarkAngels>()).m_factionID = "DarkAngels";
        AssetFields(go.AddComponent<BattlefieldPrefabsOrks>()).m_factionID = "Orks";
        AssetFields(go.AddComponent<BattlefieldPrefabsOrks>()).m_factionID = "BadOrks";
        AssetFields(go.AddComponent<BattlefieldPrefabsOrks>()).m_factionID = "DeathOrks";
        AssetFields(go.AddComponent<BattlefieldPrefabsImpG>()).m_factionID = "ImpG";
    }

    // Each AssetReference field names its asset: the field's name without the "Ref" suffix.
    private static T AssetFields<T>(T component) where T : Component
    {
        foreach (System.Reflection.FieldInfo f in typeof(T).GetFields())
        {
            if (f.FieldType == typeof(AssetReference))
                f.SetValue(component, Build.Asset(f.Name.EndsWith("Ref") ? f.Name.Substring(0, f.Name.Length - 3) : f.Name));
        }
        return component;
    }

    private static void Interface(ControllerBattlefield controller)
    {
        // On the interface layer, away from the field (so that no ray from the main camera meets it).
        GameObject root = Build.Obj("InterfaceBattlefield", null);
        root.layer = InterfaceLayer;
        root.AddComponent<UIRoot>();
        InterfaceBattlefield ui = root.AddComponent<InterfaceBattlefield>();
        GameObject controllerObject = controller.gameObject;
        Build.Add<Camera>("CameraHUDText", root);
        Build.Add<UICamera>("CameraInterface", root).eventReceiverMask = 1 << InterfaceLayer;

        GameObject resources = Build.Obj("PanelResources", root);
        ui.PanelResources = resources;
        ui.ObjGoldAmount = Build.Label("GoldAmount", resources).gameObject;
        ui.ObjCommandAmount = Build.Label("CommandAmount", resources).gameObject;

        ui.PanelHUDText = Build.Obj("PanelHUDText", root);
        ui.PanelHUDElements = Build.Obj("PanelHUDElements", root);
        ui.PanelMessages = Build.Obj("PanelMessages", root);
        ui.PanelMessages.AddComponent<UIPanel>();
        ui.PanelMessages.AddComponent<ControllerMessages>();
        ui.PanelCommandButton = Build.Obj("PanelCommandButton", root);
        ui.PanelCommandButton.AddComponent<BoxCollider>();
        ui.PanelCommandButton.AddComponent<UIButton>();

        GameObject commands = Build.Button("CommandsButton", root, null, "OpenCommandsWindow");
        commands.AddComponent<UIButton>();
        commands.AddComponent<UIAnchor>();
        ui.commandsButton = commands.AddComponent<ButtonCommandsMenu>();

        controller.m_conversationDialog = Conversation(root);
        ui.PanelHelpText = Build.Obj("PanelHelpText", root);
        ui.PanelHelpText.AddComponent<PanelHelpTextScript>().textLabel = Build.Label("HelpText", ui.PanelHelpText);

        ui.DA_PanelBuildMenu = BuildMenu<PanelBuildMenuScriptDA>("DA_PanelBuildMenu", root, controllerObject, "Hyperios", "DropPod", "Stormraven", "Rhino");
        ui.O_PanelBuildMenu = BuildMenu<PanelBuildMenuScriptO>("O_PanelBuildMenu", root, controllerObject, "MoonCamp", "WarbossHut", "MekShop", "WeirdboyTower");
        ui.IG_PanelBuildMenu = BuildMenu<PanelBuildMenuScriptIG>("IG_PanelBuildMenu", root, controllerObject, "Vox", "Bunker", "Valkyrie", "Bastion");
        foreach (string faction in new string[] { "DA", "O", "IG" })
        {
            // The commands window, and a building's tactics windows (opened by a tap on it), each with the way back.
            GameObject panel = Build.Obj(faction + "_PanelTacticsMenuCommands", root);
            panel.AddComponent<PanelCommandsScript>().m_backBtn = Build.Button("CommandsBackButton", panel, controllerObject, "CloseCommandsWindow");
            Build.Set(ui, faction + "_PanelTacticsMenuCommands", panel);
            foreach (string window in new string[] { "_PanelTacticsMenu", "_PanelResourceTacticsMenu" })
            {
                panel = Build.Obj(faction + window, root);
                Build.Button("TacticsBackButton", panel, controllerObject, "CloseTacticsWindow");
                Build.Set(ui, faction + window, panel);
            }
        }

        ui.PrefabHUDText = Engine.FindPrefab("PrefabHUDText");
        ui.PrefabBuildingProgressBar = Engine.FindPrefab("PrefabBuildingProgressBar");
        ui.PrefabDreadnoughtTimeBar = Engine.FindPrefab("PrefabDreadnoughtTimeBar");
        foreach (string bar in new string[] { "", "DA", "Ork", "ImpG" })
        {
            Build.Set(ui, "PrefabSmallUnitHealthBar" + bar, Engine.FindPrefab("PrefabUnitHealthBar"));
            Build.Set(ui, "PrefabLargeUnitHealthBar" + bar, Engine.FindPrefab("PrefabUnitHealthBar"));
        }

        // The deck: interface pixels from the screen's bottom left corner, as the cards place themselves.
        GameObject deck = Build.Obj("PanelDeck", root);
        ui.PanelDeck = deck;
        controller.cardSlots = new GameObject[CardSlotCount];
        for (int i = 0; i < CardSlotCount; i++)
        {
            // A slot's border is its widget, its size the widget's scale (NGUI 2.x).
            UISprite border = Build.Add<UISprite>("CardSlot" + i, deck);
            border.spriteName = "card_slot";
            border.transform.localPosition = new Vector3(10f + 110f * i, 10f, 0f);
            border.transform.localScale = new Vector3(100f, 130f, 1f);
            border.gameObject.AddComponent<UIAnchor>();
            border.gameObject.AddComponent<CardSlot>();
            controller.cardSlots[i] = border.gameObject;
        }
        controller.endCardBar = Build.Add<UISprite>("EndCardBar", deck).gameObject;
        BuildBattleTactics(ui, controller);
        BuildBattleFlow(ui, controller);
        root.transform.position = new Vector3(0f, 0f, 10000f);
    }

    // The tactics, commands and abilities windows; the battle's flow (pause, speed, tutorial, results, music).
    static partial void BuildBattleTactics(InterfaceBattlefield ui, ControllerBattlefield controller);

    static partial void BuildBattleFlow(InterfaceBattlefield ui, ControllerBattlefield controller);

    // A faction's build menu: a button per building, sending the menu's build function, and a back button.
    private static GameObject BuildMenu<T>(string name, GameObject parent, GameObject controller, params string[] buildings) where T : PanelBuildMenuScript
    {
        T menu = Build.Add<T>(name, parent);
        foreach (string building in buildings)
        {
            GameObject button = Build.Button("Button" + building, menu.gameObject, menu.gameObject, "OnClickBuild" + building);
            button.AddComponent<UIButton>();
            Build.Add<UISprite>("Background", button);
            Build.Add<UISprite>("Background_locked", button);
            Build.Set(menu, "Button" + building, button);
        }
        Build.Button("BuildMenuBackButton", menu.gameObject, controller, "CloseBuildWindow");
        return menu.gameObject;
    }
}
