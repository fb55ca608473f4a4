// Player's prefabs, built from the game's own classes under the asset names the game and its data load.
using UnityEngine;

public static partial class Prefabs
{
    /// <summary>
    /// Registers the four menu prefabs by their builders, then each faction's and scene's prefab
    /// set in the order below.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterPrefab("StoreItemButton", StoreItemButton);
        Engine.RegisterPrefab("FactionButton", FactionButton);
        // CreditsTitle and CreditsName share one builder, so both names yield the same anchored
        // label.
        Engine.RegisterPrefab("CreditsTitle", CreditsLine);
        Engine.RegisterPrefab("CreditsName", CreditsLine);
        RegisterCampaign();
        RegisterBattlefield();
        RegisterBattleTactics();
        RegisterBattleFlow();
        RegisterDarkAngels();
        RegisterOrks();
        RegisterPacks();
        RegisterGuard();
    }

    /// <summary>
    /// The C# compiler drops calls to any of these partial methods that has no implementing
    /// declaration, so Register needs no check before calling them.
    /// </summary>
    static partial void RegisterCampaign();

    static partial void RegisterBattlefield();

    static partial void RegisterBattleTactics();

    static partial void RegisterBattleFlow();

    static partial void RegisterDarkAngels();

    static partial void RegisterOrks();

    static partial void RegisterPacks();

    static partial void RegisterGuard();

    private static GameObject StoreItemButton()
    {
        // Built with no parent, receiver, function or text; the children carry the item's border,
        // description, price and store picture.
        DefaultButton button = Build.MenuButton("StoreItemButton", null, null, "", "");
        Build.Add<UISlicedSprite>("Border", button.gameObject);
        Build.Label("ItemDescLabel", button.gameObject);
        Build.Label("PriceLabel", button.gameObject);
        Build.Add<UISprite>("StoreShotSprite", button.gameObject);
        return button.gameObject;
    }

    private static GameObject FactionButton()
    {
        // The press sends OnFactionChangePressed, with no receiver given here.
        DefaultButton button = Build.MenuButton("FactionButton", null, null, "OnFactionChangePressed", "");
        Build.Add<UISlicedSprite>("MainBG", button.gameObject);
        Build.Label("DLCLabel", button.gameObject);
        return button.gameObject;
    }

    private static GameObject CreditsLine()
    {
        // An unparented label with a UIAnchor added.
        UILabel label = Build.Label("CreditsLine", null);
        label.gameObject.AddComponent<UIAnchor>();
        return label.gameObject;
    }
}
