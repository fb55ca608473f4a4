// The prefabs of the packs sold in the store: the units the Terminator and Dreadnought commands call
// (ControllerCommand.CallTerminator, CallDreadnought) and the Dreadnought's time bar that the interface clones
// (InterfaceBattlefield.PrefabDreadnoughtTimeBar).
using UnityEngine;

public static partial class Prefabs
{
    static partial void RegisterPacks()
    {
        Engine.RegisterPrefab("PrefabDreadnoughtTimeBar", ProgressBar);

        Unit("PrefabTerminatorMarineUnit", "TerminatorMarine", "PowerFist", "StormBolter");
        Unit("PrefabDreadnoughtUnit", "Dreadnought", "PowerFist", "StormBolter");
    }
}
