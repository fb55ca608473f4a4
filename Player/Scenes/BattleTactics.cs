// The battle's tactics, commands and abilities windows, added to the bare panels of scene_battlefield: each
// faction's tactics window of a card building (its cards panel with upgrades or card choice, the queue, retire),
// the tactics window of a resource building (upgrade, retire), the commands window (a button per command in
// the faction's data: the window's script inits them, for the player and for the AI, which uses only the
// buttons so inited), the Ork hut's Ghazghkull button, the tower command's help, the abilities interface around a unit, and the Abilities
// controller. Names that the game's Awake looks up with GameObject.Find are as the game writes them.
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildBattleTactics(InterfaceBattlefield ui, ControllerBattlefield controller)
    {
        Build.Add<Abilities>("Abilities", null);

        DarkAngelsTactics(ui.DA_PanelTacticsMenu);
        GuardTactics(ui.IG_PanelTacticsMenu);
        OrkTactics(ui.O_PanelTacticsMenu);
        foreach (GameObject panel in new GameObject[] { ui.DA_PanelResourceTacticsMenu, ui.O_PanelResourceTacticsMenu, ui.IG_PanelResourceTacticsMenu })
            ResourceBuildingTactics(panel);

        // The Dark Angels' Terminator and Dreadnought buttons of the Rhino's and Stormraven's panel, and the Orks'
        // Ghazghkull button of the hut (its press closes the tactics window), are held by the window too.
        PanelTacticsScriptDA daTactics = ui.DA_PanelTacticsMenu.GetComponent<PanelTacticsScriptDA>();
        TacticsCommandsWindow(ui.DA_PanelTacticsMenuCommands, new ButtonCommand[] { daTactics.terminatorButton, daTactics.dreadnoughtButton },
            "DA_CMD_Ravenwing", "DA_CMD_Belial", "DA_CMD_Terminator", "DA_CMD_Dreadnought", "DA_CMD_ForTheEmperor", "DA_CMD_Librarian",
            "DA_CMD_StasisGrenade", "DA_CMD_Teleport", "DA_CMD_Tower");
        ButtonCommand ghazghkull = ui.O_PanelTacticsMenu.GetComponent<PanelTacticsScriptO>().m_ghazgkullBtn.GetComponent<ButtonCommand>();
        TacticsCommandsWindow(ui.O_PanelTacticsMenuCommands, new ButtonCommand[] { ghazghkull }, "O_CMD_Frazzle", "O_CMD_Warpath", "O_CMD_Zzap",
            "O_CMD_SquigYa", "O_CMD_Waaagh", "O_CMD_Prophet");
        TacticsCommandsWindow(ui.IG_PanelTacticsMenuCommands, new ButtonCommand[0], "IG_CMD_SignOfTheEmperor", "IG_CMD_HumanWave",
            "IG_CMD_DeathstrikeMissile", "IG_CMD_LemanRuss", "IG_CMD_StormShard");

        // The commands button's picture (the command button or, with a card over it, the recycle bin): the button is
        // anchored at the end of the deck, and a card dropped on its picture (its middle) is recycled.
        UISlicedSprite image = Build.Add<UISlicedSprite>("CommandsButtonImage", ui.commandsButton.gameObject);
        image.transform.localPosition = new Vector3(50f, 50f, 0f);
        ui.commandsButton.buttonImage = image;
        ui.commandsButton.GetComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);

        // The tower command's help: the panel marks each lane section a tower may be raised on, where a tap raises it.
        ui.PanelHelpBuild = Build.Add<PanelHelpBuild>("PanelHelpBuild", ui.gameObject).gameObject;
        ui.PanelHelpBuild.SetActive(false);
        ui.PrefabSpriteFieldSlot = Engine.FindPrefab("PrefabSpriteFieldSlot");

        ui.DA_PanelAbilitiesInterface = TacticsAbilitiesInterface("DA_PanelAbilitiesInterface", ui.gameObject);
        ui.O_PanelAbilitiesInterface = TacticsAbilitiesInterface("O_PanelAbilitiesInterface", ui.gameObject);
        ui.IG_PanelAbilitiesInterface = TacticsAbilitiesInterface("IG_PanelAbilitiesInterface", ui.gameObject);
    }

    // Dark Angels: the marines' cards panel (four upgrade boxes, a queue of three), resolve mode, retire, and the
    // hero command buttons the panel shows by producer (its librarianButton is never used: none is made).
    private static void DarkAngelsTactics(GameObject panel)
    {
        PanelTacticsScriptDA tactics = panel.AddComponent<PanelTacticsScriptDA>();
        UICheckbox resolve = TacticsCheckbox(Build.Obj("CheckboxResourceMode", panel), panel, "OnResourceModeChange");
        resolve.startsChecked = false;

        GameObject[] boxes = TacticsBoxesFirst(panel, "CheckboxGrenade", "CheckboxAbility", "CheckboxSergeant", "CheckboxWeapon");
        CardsPanelMarines cards = Build.Add<CardsPanelMarines>("SubPanelCardsDA", panel);
        TacticsCardsPanel(cards);
        cards.spriteMarine = Build.Add<UISprite>("CardIcon", cards.gameObject);
        cards.m_baseCost = Build.Label("BaseCost", cards.gameObject);
        cards.m_xyUpgradeLabel = Build.Label("UpgradesSelected", cards.gameObject);
        cards.checkboxGrenade = TacticsUpgradeBox(boxes[0], cards.gameObject, "OnGrenadeModeChange", out cards.spriteGrenade, out cards.m_grenadeCost);
        cards.checkboxAbility = TacticsUpgradeBox(boxes[1], cards.gameObject, "OnAbilityModeChange", out cards.spriteAbility, out cards.m_abilityCost);
        cards.checkboxSergeant = TacticsUpgradeBox(boxes[2], cards.gameObject, "OnSergeantModeChange", out cards.spriteSergeant, out cards.m_sergeantCost);
        cards.checkboxWeapon = TacticsUpgradeBox(boxes[3], cards.gameObject, "OnWeaponModeChange", out cards.spriteWeapon, out cards.m_weaponCost);
        cards.queueItemGroups = TacticsQueue(cards.gameObject, 3);

        tactics.m_retireBtn = Build.Button("RetireButton", panel, panel, "RetireBuilding");
        tactics.m_retireImage = Build.Add<UISprite>("RetireImage", tactics.m_retireBtn);
        tactics.m_retireValue = Build.Label("RetireValue", tactics.m_retireBtn);
        tactics.dreadnoughtButton = TacticsCommandButton("DA_CMD_Dreadnought", panel, "command_da_dreadnought");
        tactics.terminatorButton = TacticsCommandButton("DA_CMD_Terminator", panel, "command_da_terminator");
    }

    // Imperial Guard: the guardsmen's cards panel (four upgrade boxes, a queue of four) and retire.
    private static void GuardTactics(GameObject panel)
    {
        PanelTacticsScriptIG tactics = panel.AddComponent<PanelTacticsScriptIG>();
        GameObject[] boxes = TacticsBoxesFirst(panel, "CheckboxUpg1", "CheckboxUpg2", "CheckboxUpg3", "CheckboxUpg4");
        CardsPanelIG cards = Build.Add<CardsPanelIG>("SubPanelCardsIG", panel);
        TacticsCardsPanel(cards);
        cards.spriteMarine = Build.Add<UISprite>("CardIcon", cards.gameObject);
        cards.m_baseCost = Build.Label("BaseCost", cards.gameObject);
        cards.m_xyUpgradeLabel = Build.Label("UpgradesSelected", cards.gameObject);
        cards.m_checkboxUpgrades = new UICheckbox[4];
        cards.m_sprites = new UISlicedSprite[4];
        cards.m_upgradeLabels = new UILabel[4];
        for (int i = 0; i < 4; i++)
            cards.m_checkboxUpgrades[i] = TacticsUpgradeBox(boxes[i], cards.gameObject, "OnUPG" + (i + 1) + "Change", out cards.m_sprites[i], out cards.m_upgradeLabels[i]);
        cards.queueItemGroups = TacticsQueue(cards.gameObject, 4);

        tactics.m_retireBtn = Build.Button("RetireButton", panel, panel, "RetireBuilding");
        tactics.m_retireImage = Build.Add<UISprite>("RetireImage", tactics.m_retireBtn);
        tactics.m_retireValue = Build.Label("RetireValue", tactics.m_retireBtn);
    }

    // Orks: the hut's or shop's cards panel (up to six cards to choose from, a queue of four), the warboss hut's
    // Ghazghkull button (a commands panel of its own), and retire.
    private static void OrkTactics(GameObject panel)
    {
        PanelTacticsScriptO tactics = panel.AddComponent<PanelTacticsScriptO>();
        CardsPanelOrks cards = Build.Add<CardsPanelOrks>("SubPanelCards", panel);
        TacticsCardsPanel(cards);
        cards.currentCard = Build.Add<UISprite>("CardIcon", cards.gameObject);
        cards.checkboxCards = new UICheckbox[6];
        cards.cardPrices = new UILabel[6];
        GameObject choice = Build.Obj("Cards", cards.gameObject);
        for (int i = 0; i < 6; i++)
        {
            // A radio button showing the chosen card; its press sends the choice (a press on the chosen one queues it).
            GameObject button = Build.Button("CheckboxCard" + (i + 1), choice, cards.gameObject, "OnSelectCard" + (i + 1));
            UICheckbox box = button.AddComponent<UICheckbox>();
            box.radioButtonRoot = choice.transform;
            box.startsChecked = false;
            Engine.KeepNull(box, "eventReceiver");
            Build.Add<UISprite>("BackgroundImage", button);
            cards.cardPrices[i] = Build.Label("Price", button);
            cards.checkboxCards[i] = box;
        }
        GameObject queue = Build.Obj("Queue", cards.gameObject);
        cards.queueItems = new UISprite[4];
        for (int i = 0; i < 4; i++)
            cards.queueItems[i] = Build.Add<UISprite>("QueueItem" + i, queue);

        PanelCommandsScript hutCommands = cards.gameObject.AddComponent<PanelCommandsScript>();
        ButtonCommand ghazghkull = TacticsCommandButton("O_CMD_Ghazghkull", cards.gameObject, "command_o_ghazghkull");
        hutCommands.commands = new ButtonCommand[] { ghazghkull };
        hutCommands.m_backBtn = panel.transform.Find("TacticsBackButton").gameObject;
        tactics.m_ghazgkullBtn = ghazghkull.gameObject;

        DefaultButton retire = Build.MenuButton("RetireButton", panel, panel, "RetireBuilding", "S_RETIRE");
        tactics.m_btnDelete = retire;
        tactics.m_retireBtn = retire.gameObject;
    }

    // The fields every cards panel shares: the price and time of the card in production, its progress, and the
    // queue buttons.
    private static void TacticsCardsPanel(CardsPanel cards)
    {
        cards.labelCost = Build.Label("CardCost", cards.gameObject);
        cards.labelTime = Build.Label("CardTime", cards.gameObject);
        cards.progressBar = Build.Add<UISlider>("CardProgress", cards.gameObject);
        Build.Button("QueueButton", cards.gameObject, cards.gameObject, "OnQueueCard");
        Build.Button("ClearQueueButton", cards.gameObject, cards.gameObject, "OnClearQueue");
    }

    // A cards panel's upgrade boxes, made before the panel (TacticsUpgradeBox puts them under it): they come before it
    // in the scene, so they start first, as the panel's start means: it clears them while it ignores the tutorial (a box
    // starting after it would send the tutorial a change that it refuses, and stay ticked).
    private static GameObject[] TacticsBoxesFirst(GameObject window, params string[] names)
    {
        GameObject[] boxes = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++)
            boxes[i] = Build.Obj(names[i], window);
        return boxes;
    }

    // An upgrade's box, put under the cards panel: a checkbox sending its change to the panel, the upgrade's picture
    // and price.
    private static UICheckbox TacticsUpgradeBox(GameObject go, GameObject cards, string function, out UISlicedSprite picture, out UILabel price)
    {
        go.transform.parent = cards.transform;
        UICheckbox box = TacticsCheckbox(go, cards, function);
        box.startsChecked = false;
        picture = Build.Add<UISlicedSprite>("Icon", box.gameObject);
        price = Build.Label("Price", box.gameObject);
        return box;
    }

    private static UICheckbox TacticsCheckbox(GameObject go, GameObject receiver, string function)
    {
        UICheckbox box = go.AddComponent<UICheckbox>();
        box.gameObject.AddComponent<BoxCollider>();
        box.eventReceiver = receiver;
        box.functionName = function;
        return box;
    }

    // The queue's places: each the queued card's bubble and its upgrades' bubbles, by the names the panel finds.
    private static GameObject[] TacticsQueue(GameObject cards, int count)
    {
        GameObject queue = Build.Obj("Queue", cards);
        GameObject[] groups = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            groups[i] = Build.Obj("QueueItem" + i, queue);
            Build.Add<UISprite>("queue_item", groups[i]);
            for (int j = 1; j <= 4; j++)
                Build.Add<UISprite>("upgrade" + j, groups[i]);
        }
        return groups;
    }

    // A resource building's window: upgrade (locked unless the skill is learnt) and retire, with their prices.
    private static void ResourceBuildingTactics(GameObject panel)
    {
        PanelResourceTacticsScript tactics = panel.AddComponent<PanelResourceTacticsScript>();
        GameObject upgrade = Build.Button("UpgradeButton", panel, panel, "UpgradeResourceBuilding");
        tactics.upgradeButton = upgrade.AddComponent<UIButton>();
        tactics.upgradeSprite = Build.Add<UISprite>("Background", upgrade);
        Build.Add<UISprite>("Background_locked", upgrade).spriteName = "button_locked";
        tactics.upgradePrice = Build.Label("UpgradePrice", upgrade);
        tactics.buildingName = Build.Label("BuildingName", panel);
        tactics.m_header = Build.Label("Header", panel);
        DefaultButton retire = Build.MenuButton("RetireButton", panel, panel, "RetireBuilding", "S_RETIRE");
        tactics.m_retireBtn = retire;
        tactics.retirePrice = Build.Label("RetirePrice", retire.gameObject);
    }

    // A commands window: a button for each of the faction's commands, in the panel the window's script inits, and
    // those placed elsewhere.
    private static void TacticsCommandsWindow(GameObject panel, ButtonCommand[] elsewhere, params string[] commands)
    {
        PanelCommandsScript script = panel.GetComponent<PanelCommandsScript>();
        script.commands = new ButtonCommand[commands.Length + elsewhere.Length];
        for (int i = 0; i < commands.Length; i++)
            script.commands[i] = TacticsCommandButton(commands[i], panel, TacticsCommandSprite(commands[i]));
        elsewhere.CopyTo(script.commands, commands.Length);
    }

    // The data's sprite name for a command: "command_", the faction's prefix and the command's words, in lower
    // case with underscores (IG_CMD_SignOfTheEmperor: command_ig_sign_of_the_emperor).
    private static string TacticsCommandSprite(string command)
    {
        string[] parts = command.Split('_');
        string words = System.Text.RegularExpressions.Regex.Replace(parts[2], "(?<=[a-z])(?=[A-Z])", "_");
        return "command_" + parts[0].ToLower() + "_" + words.ToLower();
    }

    // A command's button, named after its command: pressed, it selects the command; its picture (the command's
    // sprite, "_disabled" while it can't be used), time and price.
    private static ButtonCommand TacticsCommandButton(string command, GameObject parent, string sprite)
    {
        GameObject go = Build.Button(command, parent, null, "OnSelectCommand");
        go.AddComponent<UIButton>();
        Build.Add<UISlicedSprite>("Image", go).spriteName = sprite;
        ButtonCommand button = go.AddComponent<ButtonCommand>();
        button.CommandID = command;
        button.m_timeLabel = Build.Label("Time", go);
        button.m_priceLabel = Build.Label("Price", go);
        Engine.KeepNull(button, "m_priceLabelPrimaryResource", "windowToClose");
        return button;
    }

    // The abilities interface shown around a unit pressed and dragged: a picture (with a collider) per direction.
    private static GameObject TacticsAbilitiesInterface(string name, GameObject parent)
    {
        PanelAbilitiesInterface panel = Build.Add<PanelAbilitiesInterface>(name, parent);
        panel.abilityLeft = TacticsAbilityPicture("AbilityLeft", panel.gameObject);
        panel.abilityDown = TacticsAbilityPicture("AbilityDown", panel.gameObject);
        panel.abilityRight = TacticsAbilityPicture("AbilityRight", panel.gameObject);
        panel.abilityUp = TacticsAbilityPicture("AbilityUp", panel.gameObject);
        panel.gameObject.SetActive(false);
        return panel.gameObject;
    }

    private static UISprite TacticsAbilityPicture(string name, GameObject parent)
    {
        UISprite sprite = Build.Add<UISprite>(name, parent);
        sprite.gameObject.AddComponent<BoxCollider>();
        return sprite;
    }
}
