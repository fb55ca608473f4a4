// The Imperial Guard's prefabs beyond the guardsman and the Aegis line: the units that the bunker's sergeant, the
// Valkyrie's and the Bastion's cards and the Leman Russ command spawn (with the unit definition and weapons the
// data's top comment gives them; the Scions can deep strike), the krak grenade and the Leman Russ's cannon shell
// (each a Grenade), and the Storm Shard, whose sprite the command's effect turns off when it ends. The Deathstrike
// missile and its blast stay the blank placeholder: they only show something.
using UnityEngine;

public static partial class Prefabs
{
    static partial void RegisterGuard()
    {
        Unit("PrefabGuardsmanSergeantUnit", "GuardsmanSergeant", "Chainsword", "Laspistol");
        Unit("PrefabScionUnit", "Scion", "Bayonet", "HotshotLasgun", true);
        Unit("PrefabScionVolleyGunUnit", "Scion", "Bayonet", "HotshotVolleyGun", true);
        Unit("PrefabOfficerChainswordUnit", "Officer", "Chainsword", "Laspistol");
        Unit("PrefabOfficerPowerswordUnit", "OfficerPowerSword", "PowerSword", "Laspistol");
        Unit("PrefabLemanRussUnit", "LemanRuss", "", "BattleCannon");
        Engine.RegisterPrefab("PrefabGrenadeKrak", Grenade);
        Engine.RegisterPrefab("PrefabCannonShell", Grenade);
        Engine.RegisterPrefab("PrefabStormShard", () => Build.Add<SpriteRenderer>("PrefabStormShard", null).gameObject);
    }
}
