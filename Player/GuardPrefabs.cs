// The Imperial Guard's prefabs beyond the guardsman and the Aegis line: the units that the bunker's sergeant, the
// Valkyrie's and the Bastion's cards and the Leman Russ command spawn (with the unit definition and weapons the
// data's top comment gives them; the Scions can deep strike, the officers raise a refractor field), the Leman Russ's
// cannon shell (a Grenade; the Scions' krak grenade is the Dark Angels' one), and the Storm Shard, whose sprite the
// command's effect turns off when it ends. The Deathstrike missile and its blast stay the blank placeholder: they
// only show something.
using System.Collections.Generic;
using UnityEngine;

public static partial class Prefabs
{
    static partial void RegisterGuard()
    {
        Unit("PrefabGuardsmanSergeantUnit", "GuardsmanSergeant", "Chainsword", "Laspistol");
        Unit("PrefabScionUnit", "Scion", "Bayonet", "HotshotLasgun", DeepStrikeIntros);
        Unit("PrefabScionVolleyGunUnit", "Scion", "Bayonet", "HotshotVolleyGun", DeepStrikeIntros);
        Unit("PrefabOfficerChainswordUnit", "Officer", "Chainsword", "Laspistol", RefractorField);
        Unit("PrefabOfficerPowerswordUnit", "OfficerPowerSword", "PowerSword", "Laspistol", RefractorField);
        Unit("PrefabLemanRussUnit", "LemanRuss", "", "BattleCannon");
        Engine.RegisterPrefab("PrefabCannonShell", () => Grenade("PrefabCannonShell"));
        Engine.RegisterPrefab("PrefabStormShard", () => Build.Add<SpriteRenderer>("PrefabStormShard", null).gameObject);
    }

    // A Scion that deep strikes plays one of its intro clips: one for a landing, one for a crash.
    private static void DeepStrikeIntros(GameObject go)
    {
        global::Unit unit = go.GetComponent<global::Unit>();
        unit.animationsData = new global::Unit.AnimationsData();
        unit.animationsData.introAnimationsSuccess = new List<AnimationClip> { new AnimationClip() };
        unit.animationsData.introAnimationsFail = new List<AnimationClip> { new AnimationClip() };
    }

    // An officer's refractor field: the effect the field shows while it is up (the unit turns it on and off).
    private static void RefractorField(GameObject go)
    {
        GameObject field = Build.Obj("RefractorField", go);
        field.SetActive(false);
        go.GetComponent<global::Unit>().m_refractorFieldFX = field;
    }
}
