// The units' animator controller (the unit prefabs' AnimatorController asset and clips, art that isn't here):
// the states Unit.Awake maps and the transitions the parameters Unit.SendParameters sets drive, played on the
// unit's Animator after the unit's Update, as Unity's animator runs. In Patrol.Locomotion the unit moves along its
// forward at its speed parameter, as the walk's root motion would (where its clips have any); the clip events
// whose methods nothing else calls are sent at their clip's middle.
using UnityEngine;

public class UnitAnimation : ControllerAnimation
{
    // bKill leads to the death from any state but the last two.
    private static readonly string[][] UnitTransitions = new string[][]
    {
        new string[] { "Base Layer.Waiting", "Base Layer.Intro", "bIntro" },
        new string[] { "Base Layer.Waiting", "Patrol.Locomotion", "!bIntro" },
        new string[] { "Base Layer.Intro", "Patrol.Locomotion", null },
        new string[] { "Patrol.Locomotion", "Melee.Idle", "bCombat" },
        new string[] { "Patrol.Locomotion", "Patrol.StunnedStart", "bStunned" },
        new string[] { "Patrol.Locomotion", "Patrol.TakeRangedDamage", "bTakeRangedDamage" },
        new string[] { "Patrol.Locomotion", "Patrol.RangedAttack", "bRangedAttack" },
        new string[] { "Patrol.Locomotion", "Patrol.ThrowGrenade", "bThrowGrenade" },
        new string[] { "Patrol.Locomotion", "Patrol.ActivateContinuousAbility", "bContinuousActivity" },
        new string[] { "Patrol.Locomotion", "Patrol.SpecialAbilityStart", "bSpecialAbility" },
        new string[] { "Patrol.Locomotion", "Patrol.SpecialAbility2", "bSpecialAbility2" },
        new string[] { "Patrol.Locomotion", "Patrol.ManTower", "bManTower" },
        new string[] { "Patrol.Locomotion", "Patrol.StartVehicle", "bStartVehicle" },
        new string[] { "Patrol.Locomotion", "Patrol.StopVehicle", "bStopVehicle" },
        new string[] { "Patrol.StunnedStart", "Patrol.StunnedLooping", null },
        new string[] { "Patrol.StunnedLooping", "Patrol.Locomotion", "!bStunned" },
        new string[] { "Patrol.ActivateContinuousAbility", "Patrol.LoopContinuousAbility", null },
        new string[] { "Patrol.LoopContinuousAbility", "Patrol.DeactivateContinuousAbility", "!bContinuousActivity" },
        new string[] { "Patrol.LoopContinuousAbility", "Patrol.SpecialAbility2", "bSpecialAbility2" },
        new string[] { "Patrol.SpecialAbilityStart", "Patrol.SpecialAbilityLoop", null },
        new string[] { "Patrol.SpecialAbilityLoop", "Patrol.SpecialAbilityEnd", "!bSpecialAbility" },
        new string[] { "Patrol.TakeRangedDamage", "Patrol.Locomotion", null },
        new string[] { "Patrol.RangedAttack", "Patrol.Locomotion", null },
        new string[] { "Patrol.ThrowGrenade", "Patrol.Locomotion", null },
        new string[] { "Patrol.DeactivateContinuousAbility", "Patrol.Locomotion", null },
        new string[] { "Patrol.SpecialAbilityEnd", "Patrol.Locomotion", null },
        new string[] { "Patrol.SpecialAbility2", "Patrol.Locomotion", null },
        new string[] { "Patrol.ManTower", "Patrol.Locomotion", null },
        new string[] { "Patrol.StartVehicle", "Patrol.Locomotion", null },
        new string[] { "Patrol.StopVehicle", "Patrol.Locomotion", null },
        new string[] { "Melee.Idle", "Melee.SpecialKillVictim", "bSpecialKillVictim" },
        new string[] { "Melee.Idle", "Melee.SpecialKillAttacker", "bSpecialKillAttacker" },
        new string[] { "Melee.Idle", "Melee.StunnedStart", "bStunned" },
        new string[] { "Melee.Idle", "Melee.TakeDamage", "bTakeDamage" },
        new string[] { "Melee.Idle", "Melee.TakeRangedDamage", "bTakeRangedDamage" },
        new string[] { "Melee.Idle", "Melee.Defend", "bDefend" },
        new string[] { "Melee.Idle", "Melee.Attack", "bAttack" },
        new string[] { "Melee.Idle", "Patrol.Locomotion", "!bCombat" },
        new string[] { "Melee.StunnedStart", "Melee.StunnedLooping", null },
        new string[] { "Melee.StunnedLooping", "Melee.Idle", "!bStunned" },
        new string[] { "Melee.Attack", "Melee.Idle", null },
        new string[] { "Melee.Defend", "Melee.Idle", null },
        new string[] { "Melee.TakeDamage", "Melee.Idle", null },
        new string[] { "Melee.TakeRangedDamage", "Melee.Idle", null },
        new string[] { "Melee.SpecialKillAttacker", "Melee.Idle", null },
    };

    // The clip events whose methods nothing else calls: state, method and its argument.
    private static readonly string[][] Events = new string[][]
    {
        new string[] { "Patrol.ThrowGrenade", "CreateGrenade", "Muzzle_FX_Node" },
    };

    public bool m_rootMotion = true;

    protected override string[][] Transitions
    {
        get { return UnitTransitions; }
    }

    private void Start()
    {
        Begin("Base Layer.Waiting");
    }

    private void LateUpdate()
    {
        if (!m_animator.enabled)
            return;
        float step = Time.deltaTime * m_animator.speed;
        float before = m_time;
        Advance(step);
        if (m_rootMotion && m_state == "Patrol.Locomotion")
            transform.position += transform.forward * m_animator.GetFloat("speed") * step;
        foreach (string[] e in Events)
        {
            if (e[0] == m_state && before < ClipLength * 0.5f && m_time >= ClipLength * 0.5f)
                SendMessage(e[1], e[2]);
        }
        if (m_animator.GetBool("bKill") && m_state != "Base Layer.Death" && m_state != "Melee.SpecialKillVictim")
        {
            Enter("Base Layer.Death");
            return;
        }
        Transit();
    }
}
