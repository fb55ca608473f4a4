// The Orks' prefabs beyond the boy and the trukk: the boyz the mek shop's upgrades make (shoota, 'eavy armour and
// their power klaw mixes), the Nob, the squigs (the hut's, and what Squig Ya! turns an enemy into), the manned
// trukk, and the thrown stikk bomb. Their definitions and weapons are the data's (the top comment of
// Resources/InitialFactions); their effects are the blank placeholders.
using UnityEngine;

public static partial class Prefabs
{
    static partial void RegisterOrks()
    {
        Unit("PrefabUnitOrkShoota", "Ork", "Choppa", "Shoota");
        Unit("PrefabUnitOrkArmour", "ArmouredOrk", "Choppa", "Slugga");
        Unit("PrefabUnitOrkPowerKlawShoota", "Ork", "PowerKlaw", "Shoota");
        Unit("PrefabUnitOrkPowerKlawArmour", "ArmouredOrk", "PowerKlaw", "Slugga");
        Unit("PrefabUnitOrkShootaArmour", "ArmouredOrk", "Choppa", "Shoota");
        Unit("PrefabUnitOrkPowerKlawShootaArmour", "ArmouredOrk", "PowerKlaw", "Shoota");
        Unit("PrefabUnitNob", "Nob", "PowerKlaw", "Shoota");
        Unit("PrefabUnitSquig", "Squig", "", "");
        Unit("PrefabUnitSquiggoth", "Squiggoth", "", "");
        Unit("PrefabUnitTrukk2", "Trukk", "Choppa", "BigShoota", TrukkParts);
        Engine.RegisterPrefab("PrefabGrenadeStikkBomb", () => Grenade("PrefabGrenadeStikkBomb"));
    }

    // A trukk's body, wide enough to reach the boyz' sublanes beside it (a boy walking into a stopped trukk mans it),
    // and its turret, where the boy takes its gun.
    private static void TrukkParts(GameObject go)
    {
        go.GetComponent<CapsuleCollider>().radius = 1f;
        Build.Obj("Turret", go);
    }
}
