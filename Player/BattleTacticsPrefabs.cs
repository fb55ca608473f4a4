// The prefabs the battle's tactics, commands and abilities put on the field: the aura a status effect shows on
// a unit while it lasts (Imperial Guard's Sign of the Emperor).
using UnityEngine;

public static partial class Prefabs
{
    static partial void RegisterBattleTactics()
    {
        Engine.RegisterPrefab("PrefabAuraSergeant", StatusEffectAura);
    }

    private static GameObject StatusEffectAura()
    {
        return Build.Add<ParticleSystem>("PrefabAuraSergeant", null).gameObject;
    }
}
