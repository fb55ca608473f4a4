// The Dark Angels' army that the Stormraven, the Rhino, the upgrade cards and the commands spawn: the plasma marines,
// assault and devastator marines, the Librarian (with the beam and dome nodes his powers find), the tower a marine
// mans, the thrown krak, melta and stasis grenades (the stasis field finds what is in it by itself), and the strikes
// of the devastator's Signum beam; the mark the tower command's help puts on a lane section.
using UnityEngine;

public static partial class Prefabs
{
    static partial void RegisterDarkAngels()
    {
        Unit("PrefabTacticalMarineUnitPlasma", "TacticalMarine", "Chainsword", "PlasmaGun");
        Unit("PrefabAssaultMarineUnit", "AssaultMarine", "Chainsword", "Bolter");
        Unit("PrefabAssaultMarineUnitPlasma", "AssaultMarine", "Chainsword", "PlasmaPistol");
        Unit("PrefabDevastatorMarineUnit", "DevastatorMarine", "Chainsword", "HeavyBolter");
        Unit("PrefabDevastatorMarineUnitPlasma", "DevastatorMarine", "Chainsword", "PlasmaCannon");
        Unit("PrefabLibrarianUnit", "Librarian", "PowerSword", "Bolter", LibrarianNodes);
        Unit("PrefabUnitTower", "Tower", "", "", TowerParts);

        Engine.RegisterPrefab("PrefabGrenadeKrak", () => Grenade("PrefabGrenadeKrak"));
        Engine.RegisterPrefab("PrefabGrenadeMelta", () => Grenade("PrefabGrenadeMelta"));
        Engine.RegisterPrefab("PrefabGrenadeStasis", () => Build.Add<StasisGrenade>("PrefabGrenadeStasis", null).gameObject);
        Engine.RegisterPrefab("PrefabSpriteFieldSlot", () => Build.Add<UISprite>("PrefabSpriteFieldSlot", null).gameObject);
        Engine.RegisterPrefab("PrefabSignumBolter", () => SignumStrike("PrefabSignumBolter", SignumBullet.SignumBulletType.HEAVY_BOLTER_BULLET));
        Engine.RegisterPrefab("PrefabSignumPlasmaBall", () => SignumStrike("PrefabSignumPlasmaBall", SignumBullet.SignumBulletType.PLASMA_CANNON_BULLET));
    }

    // The nodes the Librarian's Dominate beam and Telekine dome are played on, each with its effect.
    private static void LibrarianNodes(GameObject go)
    {
        Build.Add<AnimatedTextureExtendedUV>("Beam", Build.Obj("Librarian_Dominate_Beam", go));
        Build.Add<AnimatedTextureExtendedUV>("Dome", Build.Obj("Librarian_Telekine_Dome", go));
    }

    // The tower stands where it is raised (no root motion) and holds the marine who mans it.
    private static void TowerParts(GameObject go)
    {
        go.GetComponent<UnitAnimation>().m_rootMotion = false;
        go.AddComponent<TowerComponent>();
    }

    // A strike of the devastator's Signum beam: while it shows (a heavy bolter burst's flash plays once, the plasma
    // cannon's ball shows until the beam ends) it hurts and stuns what it touches. It sits a step ahead of where it is
    // put (the beam's step), clear of the marine who fires it.
    private static GameObject SignumStrike(string name, SignumBullet.SignumBulletType type)
    {
        GameObject go = Build.Obj(name, null);
        GameObject strike = Build.Obj("Strike", go);
        strike.transform.localPosition = new Vector3(0f, 0f, 1.57f);
        strike.AddComponent<SpriteRenderer>();
        strike.AddComponent<AnimatedTextureExtendedUV>().loop = type == SignumBullet.SignumBulletType.PLASMA_CANNON_BULLET;
        strike.AddComponent<SignumBullet>().bulletType = type;
        return go;
    }
}
