/*
 * Defines the helper types that Unit uses. Timed effects (touch cooldown, precognition, refractor
 * field, morale buffs, bullet-trail fading) all measure elapsed Time.time against a stored start
 * time. Precognition and RefractorField only turn their effect objects off when their Update is
 * called each frame. Serializable classes carry inspector-set animation and secondary-weapon data,
 * and enums name immunity, sub-lanes, actions and unit states. A partial part of the unit's input
 * listener closes or keeps the abilities interface when a press is released.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class Unit : SpawnableObject
{
    public class TouchingAegis
    {

        private const float TOUCH_COOL_DOWN = 5.0f;
        public Unit m_unit;
        public float m_timeOfTouch;

        public TouchingAegis(Unit unit)
        {
            m_unit = unit;
            RefreshTimer();
        }

        public void RefreshTimer()
        {
            m_timeOfTouch = Time.time;
        }
        /// <summary>
        /// The cooldown check runs first, then a destroyed unit (Unity null) or a dead or dying
        /// unit also ends the touch. Five seconds after the last RefreshTimer the touch is done
        /// regardless.
        /// </summary>
        public bool IsDone()
        {
            if (Time.time - m_timeOfTouch > TOUCH_COOL_DOWN)
            {
                return true;
            }
            if (m_unit == null)
            {
                return true;
            }
            if (m_unit.IsDeadOrDying())
            {
                return true;
            }

            return false;
        }
    }

    public class Precognition
    {
        public GameObject m_precognition;
        private float m_activationTime;

        private bool m_bActive;
        private Unit m_owner;

        public Precognition()
        {

        }

        /// <summary>
        /// Takes the effect object from the owner and shows it, if the owner has one. Update needs
        /// this owner once the effect is active.
        /// </summary>
        public void Activate(Unit owner)
        {
            m_activationTime = Time.time;
            m_bActive = true;
            m_owner = owner;

            m_precognition = m_owner.m_precognitionFieldFX;
            if (m_precognition != null)
            {
                this.m_precognition.SetActive(true);
            }
        }

        public void Update()
        {
            if (m_bActive)
            {
                // Once PRECOGNITION_DURATION has passed, only the flag clears. The effect object
                // is hidden by the next Update call, one call later.
                if (Time.time - m_activationTime > m_owner.PRECOGNITION_DURATION)
                {
                    m_bActive = false;

                }
                else
                {

                }
            }
            else if (m_precognition != null && m_precognition.activeSelf)
            {
                m_precognition.SetActive(false);
            }
        }

        public bool IsActive()
        {
            return m_bActive;
        }
    }

    public class RefractorField
    {
        public GameObject m_refractorField;
        private float m_activationTime;

        private bool m_bActive;
        private Unit m_owner;

        /// <summary>
        /// Fixed lifetime of the field in seconds, unlike Precognition, which reads its duration
        /// from the owner.
        /// </summary>
        private float DURATION = 20.0f;

        public RefractorField()
        {

        }

        public void Activate(Unit owner)
        {
            m_activationTime = Time.time;
            m_bActive = true;
            m_owner = owner;

            m_refractorField = m_owner.m_refractorFieldFX;
            if (m_refractorField != null)
            {
                this.m_refractorField.SetActive(true);
            }
        }

        public void Update()
        {
            if (m_bActive)
            {
                if (Time.time - m_activationTime > DURATION)
                {
                    m_bActive = false;

                }
                else
                {

                }
            }
            else if (m_refractorField != null && m_refractorField.activeSelf)
            {
                m_refractorField.SetActive(false);
            }
        }

        public bool IsActive()
        {
            return m_bActive;
        }


        /// <summary>
        /// Only while the field is active, this spawns a hit effect and returns true. It returns
        /// false otherwise.
        /// </summary>
        public bool TryDisperseHit(Vector3 srcOfAttack)
        {
            if (m_bActive)
            {
                GameObject hit = (GameObject)GameObject.Instantiate(ControllerBattlefield.Instance.BattlefieldPrefabsImpG(m_owner.player).PrefabRefractorShieldHit.m_asset,m_owner.transform.position, m_owner.transform.rotation);
                hit.transform.parent = m_owner.gameObject.transform;
                hit.transform.localPosition = new Vector3(0, 1.0f, 0);
                hit.transform.rotation = new Quaternion();
                // The forward direction is the horizontal normal to the line toward the attacker.
                // Example: an attacker along +X gives cross((1,0,0),(0,1,0)) = (0,0,1), so the
                // effect faces +Z.
                hit.transform.forward = Vector3.Cross((srcOfAttack - m_owner.transform.position).normalized, new Vector3(0,1,0));

                AudioController.PlayEvent("WEA_IG_REFRACTORFIELD_HIT");
                return true;
            }
            return false;
        }
    }

    private class BulletTrails_c
    {

        public GameObject m_trailObject;
        public float m_spawnTime;
        public LineRenderer m_trailRenderer;

        public BulletTrails_c(GameObject trailObject, float spawnTime)
        {
            m_trailObject = trailObject;
            this.m_spawnTime = spawnTime;
            // The LineRenderer is looked up once here. Without one, Update does nothing, but
            // IsAlive still follows the timer.
            this.m_trailRenderer = trailObject.GetComponentInChildren<LineRenderer>();
        }
        private float GetLifeTimeFactor()
        {
            const float k_maxLifetimeSecs = 1f;

            float lifetime = Time.time - this.m_spawnTime;
            if (lifetime > k_maxLifetimeSecs)
            { return 0.0f; }

            // Fades linearly from 1 to 0. Example: 0.25 seconds after spawning this gives 0.75,
            // and at exactly 1 second it gives 0, so IsAlive turns false.
            return (1.0f - lifetime) / k_maxLifetimeSecs;
        }

        public bool IsAlive()
        {
            return GetLifeTimeFactor() > 0.0f;
        }

        public void Update()
        {
            if (this.m_trailRenderer != null)
            {
                Color lineColor = Color.white;
                lineColor.r = GetLifeTimeFactor();
                lineColor.g = GetLifeTimeFactor();
                lineColor.b = GetLifeTimeFactor();
                // Colour and alpha all fall with the factor, so the trail fades toward transparent
                // black.
                lineColor.a = GetLifeTimeFactor();
                this.m_trailRenderer.SetColors(lineColor, lineColor);
            }
        }
    }

    public class TemporaryMoraleBuff
    {
        public float m_amount;
        public float m_timeApplied;
        public string m_src;
        public float m_duration;

        public TemporaryMoraleBuff(float amount, GameObject src, float duration)
        {
            m_amount = amount;

            if (src != null)
            {
                // Only the source's name is kept, so the buff does not refer to an object that may
                // be destroyed. A null source leaves m_src null.
                m_src = src.name;
            }

            m_duration = duration;
            ResetTimer();
        }

        public void ResetTimer()
        {
            m_timeApplied = Time.time;
        }
        public bool IsExpired()
        {
            // Expiry is strict, so a buff with zero duration expires on the first check after time
            // moves on. ResetTimer restarts the full duration.
            if (Time.time - m_timeApplied > m_duration)
            {
                return true;
            }
            return false;
        }
    }
    
    [System.Serializable]
    public class AnimationsData
    {
        [System.Serializable]
        public class AnimationOverrides
        {
            public AnimationClip Entity_Intro;
	        public AnimationClip Entity_Idle;
		    public AnimationClip Entity_Walk;
		    public AnimationClip Entity_Run;
		    public AnimationClip Entity_Attack;
            public AnimationClip Entity_RangedAttack;
		    public AnimationClip Entity_Defend;
		    public AnimationClip Entity_TakeDamage;
            public AnimationClip Entity_TakeRangedDamage;
            public AnimationClip Entity_StunnedStart;
            public AnimationClip Entity_StunnedLooping;
		    public AnimationClip Entity_ThrowGrenade;
		    public AnimationClip Entity_ActivateContinuousAbility;
		    public AnimationClip Entity_LoopContinuousAbility;
		    public AnimationClip Entity_DeactivateContinuousAbility;
		    public AnimationClip Entity_SpecialAbilityStart;
		    public AnimationClip Entity_SpecialAbilityLoop;
		    public AnimationClip Entity_SpecialAbilityEnd;
		    public AnimationClip Entity_SpecialAbility2;
		    public AnimationClip Entity_StartVehicle;
		    public AnimationClip Entity_StopVehicle;
		    public AnimationClip Entity_Death;
            public AnimationClip Entity_SpecialKillAttacker;
            public AnimationClip Entity_SpecialKillVictim;
        };

        public AnimationOverrides unitAnimations;
        public AnimationOverrides weaponAnimations;
        public List<AnimationClip> introAnimationsSuccess;
        public List<AnimationClip> introAnimationsFail;
        public List<AnimationClip> introWeaponAnimationsSuccess;
        public List<AnimationClip> introWeaponAnimationsFail;
        public List<AnimationClip> specialKillsAttackerAnimations;
        public List<AnimationClip> specialKillsVictimAnimations;
        public List<AnimationClip> specialKillsAttackerWeaponAnimations;
        public List<AnimationClip> specialKillsVictimWeaponAnimations;

        //alt anims
        public AnimationClip alternativeDeathAnimation;
    }

    public enum Immune_e { IMMUNE_ALL, IMMUNE_BUT_TAKES_DAMAGE, NOT_IMMUNE };

    public enum SubLane { SUBLANE_MID, SUBLANE_LOW, SUBLANE_HIGH, SUBLANE_NO };

    public enum ActionType{ ACTION_ATTACK, ACTION_DEFEND, ACTION_TAKE_DAMAGE_MELEE, ACTION_TAKE_DAMAGE_RANGED, ACTION_TYPE_NO };

    /// <summary>
    /// Values follow member order, so inserting a member shifts the integer value of every later
    /// state.
    /// </summary>
    public enum UnitState
    {
        STATE_WAITING,

        STATE_INTRO,
        STATE_DEATH,

        STATE_PATROL_LOCOMOTION,
        STATE_PATROL_RANGED_ATTACK,
        STATE_PATROL_TAKE_RANGED_DAMAGE,
        STATE_PATROL_THROW_GRENADE,        
        STATE_PATROL_STUNNED_START,
        STATE_PATROL_STUNNED_LOOPING,        
        STATE_PATROL_ACTIVATE_CONTINUOUS_ABILITY,
        STATE_PATROL_CONTINOUS_ABILITY,
        STATE_PATROL_DEACTIVATE_CONTINUOUS_ACTIVITY,
        STATE_PATROL_SPECIAL_START,
        STATE_PATROL_SPECIAL_LOOP,
        STATE_PATROL_SPECIAL_END,
        STATE_PATROL_SPECIAL2,
        STATE_PATROL_MAN_TOWER,
        STATE_PATROL_START_VEHICLE,
        STATE_PATROL_STOP_VEHICLE,

        STATE_MELEE_IDLE,
        STATE_MELEE_ATTACK,
        STATE_MELEE_DEFEND,
        STATE_MELEE_TAKE_DAMAGE,
        STATE_MELEE_TAKE_RANGED_DAMAGE,
        STATE_MELEE_STUNNED_START,
        STATE_MELEE_STUNNED_LOOPING,
        STATE_MELEE_SPECIAL_KILL_VICTIM,
        STATE_MELEE_SPECIAL_KILL_ATTACKER,

        UNIT_STATE_NO
    };


    [System.Serializable]
    public class SecondaryWeapon
    {
        public string m_weaponId;
        public Weapon.LimitedFirePath m_firePath;

        public GameObject m_muzzleFXNode;

        public GameObject m_bulletTrailPrefab;

        public string m_muzzleFlareFX;

        public string m_audioEvent;

    };


    private class LiveSecondaryWeapon
    {
        public LiveSecondaryWeapon(Weapon weap, SecondaryWeapon data)
        {
            this.m_weapon = weap;
            this.m_data = data;
        }
        public Weapon m_weapon;
        public SecondaryWeapon m_data;
    };

    private enum FiringRotationState
    {
        FIRING_NONE,
        FIRING_START,
        FIRING_ANIM,
        FIRING_RETURN,
        FIRING_ROTATION_STATE_NO
    }

    protected partial class UnitInputListener : InputHandlers.InputListener
    {
        public override void ReleaseHandler(object sender, InputHandlers.InputData data)
        {
            float distancePointerHasMoved = Vector2.Distance(dragStart, data.screenPos);

            // Acts only when this unit is the selected object, and clears shownAbilitiesThisPress
            // at the end so the next press starts fresh.
            if (ControllerBattlefield.Instance.selectedObject == unit.gameObject)
            {
                if (!shownAbilitiesThisPress)
                {
                    // Safety case, if the player unclicks rapidly, THEN close the Abilities Interface WITHOUT Activating
                    ControllerBattlefield.Instance.CloseAbilitiesInterfaceWithoutActivating();
                }
                else
                {
                    // A release at least MAX_MOVE_DIST from dragStart closes the interface. A
                    // shorter release keeps it open and makes it fully opaque.
                    if (distancePointerHasMoved >= MAX_MOVE_DIST)
                    {
                        ControllerBattlefield.Instance.CloseAbilitiesInterface();
                    }
                    else
                    {
                        ControllerBattlefield.Instance.MakeAbilitiesFullyOpaque();
                    }
                }
                shownAbilitiesThisPress = false;
            }
        }
    }
}
