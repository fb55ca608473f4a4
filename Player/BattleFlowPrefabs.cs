// The prefabs of the battle's flow: the pulse a tutorial lane highlight plays on its lane
// (BattlefieldPrefabsShared.PrefabLanePulseRef).
using UnityEngine;

public static partial class Prefabs
{
    static partial void RegisterBattleFlow()
    {
        Engine.RegisterPrefab("PrefabLanePulse", () => Build.Add<AnimatedTextureExtendedUV>("PrefabLanePulse", null).gameObject);
    }
}
