// Player's scene builders, registered under the scene names the game loads.
using UnityEngine;

public static partial class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("scene_void", BuildVoid);
        Engine.RegisterScene("scene_main_menu", BuildMainMenu);
        Engine.RegisterScene("scene_multiplayer_menus", BuildMultiplayerMenus);
        RegisterCampaign();
        RegisterBattlefield();
    }

    static partial void RegisterCampaign();

    static partial void RegisterBattlefield();
}
