// The prefabs of the packs sold in the store: the units the Terminator and Dreadnought commands call
// (ControllerCommand.CallTerminator, CallDreadnought), the Dreadnought's time bar that the interface clones
// (InterfaceBattlefield.PrefabDreadnoughtTimeBar) and the effect its flamethrower spin plays (a particle system, which
// the unit removes when the spin ends).
using UnityEngine;

public static partial class Prefabs
{
    static partial void RegisterPacks()
    {
        Engine.RegisterPrefab("PrefabDreadnoughtTimeBar", ProgressBar);
        Engine.RegisterPrefab("PrefabEffectFlamethrower", () => Build.Add<ParticleSystem>("PrefabEffectFlamethrower", null).gameObject);

        Unit("PrefabTerminatorMarineUnit", "TerminatorMarine", "PowerFist", "StormBolter");
        Unit("PrefabDreadnoughtUnit", "Dreadnought", "PowerFist", "StormBolter", FlamerNode);
    }

    // The node in front of the Dreadnought that its flamethrower spin burns from.
    private static void FlamerNode(GameObject go)
    {
        Build.Obj("Flamer_FX_Node", go).transform.localPosition = new Vector3(0f, 1f, 0.5f);
    }
}
