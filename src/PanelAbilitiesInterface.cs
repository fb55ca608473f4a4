/*
 * Drives a four-button radial panel that follows a selected unit on screen and turns a cursor
 * gesture into one of the unit's abilities. Activate must run first: it stores the unit, picks
 * sprites for the left, down, right and up buttons and enables their colliders. SetCursor then
 * shades the buttons by the cursor's direction and distance from the unit, and CheckInputType
 * fires the button that reached full opacity. While the unit is in active ability mode, every
 * button instead stops that ability.
 */
using UnityEngine;
	
public class PanelAbilitiesInterface : MonoBehaviour {
	Unit selectedUnit = null;
	
	/// <summary>
	/// The button opposite the unit's input direction, used to release an active ability; it keeps
	/// its previous value if that direction is none of the four.
	/// </summary>
	UnitAbility.AbilityInputType abilityReleaseDirection;
	
	public UISprite abilityLeft;
	public UISprite abilityDown;
	public UISprite abilityRight;
	public UISprite abilityUp;
	
	public void Activate( Unit u ) {
		if ( u == null ) {
			DebugOut.LogWarning("Tried to activate the abilities window but no unit selected");
			return;
		}
		
		selectedUnit = u;
		
		// In active ability mode only the release button is shown, e.g. input direction INPUT_BACK
		// puts the release sprite on the right button. A LemanRuss also gets a stop sprite on up,
		// which the release sprite replaces when the release direction is up.
		if ( u.bActiveAbilityMode ) {
			SetDeactivateAbilityDirection();
			
			abilityLeft.enabled = false;
			abilityDown.enabled = false;
			abilityRight.enabled = false; 
			abilityUp.enabled = false;
			
			string spriteName = u.GetInputAbilityGfx(u.abilityInputDirection);
			
			if ( u.m_unitDefinition.ID == "LemanRuss" ) {
				abilityUp.spriteName = "CardOrk_Trukk_Stop";
				abilityUp.enabled = true;
			}
		
			// The unit's graphic only decides whether a release button appears; its name is
			// replaced with the fixed release sprite.
			if ( spriteName != null ) {
				spriteName = "sergeant_release";
				switch ( abilityReleaseDirection ) {
				case UnitAbility.AbilityInputType.INPUT_BACK:
					abilityLeft.enabled = true;
					abilityLeft.spriteName = spriteName;
					break;
				case UnitAbility.AbilityInputType.INPUT_DOWN:
					abilityDown.enabled = true;
					abilityDown.spriteName = spriteName;
					break;
				case UnitAbility.AbilityInputType.INPUT_FORWARD:
					abilityRight.enabled = true;
					abilityRight.spriteName = spriteName;
					break;
				case UnitAbility.AbilityInputType.INPUT_UP:
					abilityUp.enabled = true;
					abilityUp.spriteName = spriteName;
					break;
				}
			}
		} else {
			string abilityLeftSprite = u.GetInputAbilityGfx(UnitAbility.AbilityInputType.INPUT_BACK);
			string abilityDownSprite = u.GetInputAbilityGfx(UnitAbility.AbilityInputType.INPUT_DOWN);
			string abilityRightSprite = u.GetInputAbilityGfx(UnitAbility.AbilityInputType.INPUT_FORWARD);
			string abilityUpSprite = u.GetInputAbilityGfx(UnitAbility.AbilityInputType.INPUT_UP);

			// Unit-specific sprite overrides; any direction left null hides its button.
			if ( u.m_unitDefinition.ID == "Trukk" || u.m_unitDefinition.ID == "LemanRuss" )
				abilityDownSprite = "CardOrk_Trukk_Stop";
			
			if ( u.m_unitDefinition.ID == "LemanRuss" )
				abilityRightSprite = "BubbleLemanRussCannon";
			
			if ( u.m_unitDefinition.ID == "Aegis" )
				abilityDownSprite = "BubbleAbilityRetiringAegis";
						
			if ( abilityLeftSprite != null ) {
				abilityLeft.enabled = true;
				abilityLeft.spriteName = abilityLeftSprite;
			} else {
			 		abilityLeft.enabled = false;
			}
			
			if ( abilityDownSprite != null ) {
				abilityDown.enabled = true;
				abilityDown.spriteName = abilityDownSprite;
			} else {
			 		abilityDown.enabled = false;
			}
			
			if ( abilityRightSprite != null ) {
				abilityRight.enabled = true;
				abilityRight.spriteName = abilityRightSprite;
			} else {
			 		abilityRight.enabled = false;
			}
			
			if ( abilityUpSprite != null ) {
				abilityUp.enabled = true;
				abilityUp.spriteName = abilityUpSprite;
			} else {
			 		abilityUp.enabled = false;
			}
		}
		
		UpdateScreenPos();

		// Colliders are enabled on all four buttons, hidden ones included, undoing
		// DisableAbilitiesButtons.
		abilityLeft.GetComponent<BoxCollider>().enabled = true;
		abilityDown.GetComponent<BoxCollider>().enabled = true;
		abilityRight.GetComponent<BoxCollider>().enabled = true;
		abilityUp.GetComponent<BoxCollider>().enabled = true;
	}
	
	/// <summary>
	/// Acts on the first button at full opacity, checked left, down, right, up, so after
	/// MakeAbilitiesFullyOpaque the left one wins; nothing happens if none is at 1.
	/// </summary>
	public void CheckInputType() {
		if ( selectedUnit != null ) {
			if ( abilityLeft.alpha >= 1.0f ) {
				if ( selectedUnit.bActiveAbilityMode )
				{
					selectedUnit.StopActiveAbility();
				}
				else
				{
					selectedUnit.TriggerAbility( UnitAbility.AbilityInputType.INPUT_BACK );
				}
				return;
			}
			
			if ( abilityDown.alpha >= 1.0f )
			{
				if ( selectedUnit.bActiveAbilityMode )
				{
					selectedUnit.StopActiveAbility();
				}
				else
				{
					selectedUnit.TriggerAbility( UnitAbility.AbilityInputType.INPUT_DOWN );
				}
				return;
			}

			if ( abilityRight.alpha >= 1.0f )
			{
				if ( selectedUnit.bActiveAbilityMode )
				{
					selectedUnit.StopActiveAbility();
				}
				else
				{
					selectedUnit.TriggerAbility( UnitAbility.AbilityInputType.INPUT_FORWARD );
				}
				return;
			}

			if ( abilityUp.alpha >= 1.0f )
			{
				if ( selectedUnit.bActiveAbilityMode )
				{
					selectedUnit.StopActiveAbility();
				}
				else
				{
					selectedUnit.TriggerAbility( UnitAbility.AbilityInputType.INPUT_UP );
				}
				return;
			}
		}
	}
	
	/// <summary>
	/// Like the three handlers below, this assumes Activate has set selectedUnit.
	/// </summary>
	public void ActivateAbilityLeft() {
		if ( selectedUnit.bActiveAbilityMode ) {
			selectedUnit.StopActiveAbility();
		} else {
			selectedUnit.TriggerAbility( UnitAbility.AbilityInputType.INPUT_BACK );
		}
	}
	
	public void ActivateAbilityDown() {
		if ( selectedUnit.bActiveAbilityMode ) {
			selectedUnit.StopActiveAbility();
		} else {
			selectedUnit.TriggerAbility( UnitAbility.AbilityInputType.INPUT_DOWN );
		}
	}
	
	public void ActivateAbilityRight() {
		if ( selectedUnit.bActiveAbilityMode ) {
			selectedUnit.StopActiveAbility();
		} else {
			selectedUnit.TriggerAbility( UnitAbility.AbilityInputType.INPUT_FORWARD );
		}
	}
	
	public void ActivateAbilityUp() {
		if ( selectedUnit.bActiveAbilityMode ) {
			selectedUnit.StopActiveAbility();
		} else {
			selectedUnit.TriggerAbility( UnitAbility.AbilityInputType.INPUT_UP );
		}
	}
		
	public void SetDeactivateAbilityDirection() {
		switch ( selectedUnit.abilityInputDirection ) {
		case UnitAbility.AbilityInputType.INPUT_BACK:
			abilityReleaseDirection = UnitAbility.AbilityInputType.INPUT_FORWARD;
			break;
		case UnitAbility.AbilityInputType.INPUT_DOWN:
			abilityReleaseDirection = UnitAbility.AbilityInputType.INPUT_UP;
			break;
		case UnitAbility.AbilityInputType.INPUT_FORWARD:
			abilityReleaseDirection = UnitAbility.AbilityInputType.INPUT_BACK;
			break;
		case UnitAbility.AbilityInputType.INPUT_UP:
			abilityReleaseDirection = UnitAbility.AbilityInputType.INPUT_DOWN;
			break;
		}
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Keeps the panel on the unit every frame; relies on selectedUnit having been set by
		// Activate.
		UpdateScreenPos();
	}

	public void MakeAbilitiesFullyOpaque() {
		abilityLeft.alpha = 1.0f;
		abilityDown.alpha = 1.0f;
		abilityRight.alpha = 1.0f;
		abilityUp.alpha = 1.0f;
	}
	
	public void DisableAbilitiesButtons() {
				abilityLeft.GetComponent<BoxCollider>().enabled = false;
				abilityDown.GetComponent<BoxCollider>().enabled = false;
				abilityRight.GetComponent<BoxCollider>().enabled = false;
				abilityUp.GetComponent<BoxCollider>().enabled = false; 
	}
	
	public void SetCursor( Vector2 screenPos ) {
		// Both the cursor and the unit's screen point are divided by resolutionScale, so the
		// 40-unit threshold below is measured after that scaling.
		Vector3 pos = screenPos / Game.Instance.resolutionScale;
		
		Vector2 unitScreenPos = pos - Camera.main.WorldToScreenPoint( selectedUnit.transform.position ) / Game.Instance.resolutionScale;
		Vector2 dir = unitScreenPos.normalized;
		float dist = unitScreenPos.magnitude;
		
		float mult_abilityUp = 0.1f;
		float mult_abilityLeft = 0.1f;
		float mult_abilityRight = 0.1f;
		float mult_abilityDown = 0.1f;
		
		// Compute the angle.
		float angle = Mathf.Acos(Vector2.Dot(dir, new Vector2(1.0f, 0.0f))) * Mathf.Rad2Deg;
		// Acos only yields 0 to 180 degrees, so points below the unit are mirrored into 180..360,
		// measured counter-clockwise from the +x axis.
		if (dir.y < 0.0f)
			angle = 360.0f - angle;
		
		// Only the quadrant the cursor points into changes: beyond 40 units its button gets 1.0,
		// nearer it gets 0.1 to 0.5, e.g. dist 20 gives 0.1 + 0.5 * 0.4 = 0.3.
		if ( angle >= 45.0f && angle < 135.0f ) {
			if ( dist > 40.0f )
				mult_abilityUp = 1.0f;
			else {
				mult_abilityUp = 0.1f + Mathf.Clamp01( dist / 40.0f ) * 0.4f;
			}
		} else if ( angle >= 135.0f && angle < 225.0f ) {
			if ( dist > 40.0f )
				mult_abilityLeft = 1.0f;
			else {
				mult_abilityLeft = 0.1f + Mathf.Clamp01( dist / 40.0f ) * 0.4f;
			}
		} else if ( angle >= 225.0f && angle < 315.0f ) {
			if ( dist > 40.0f )
				mult_abilityDown = 1.0f;
			else {
				mult_abilityDown = 0.1f + Mathf.Clamp01( dist / 40.0f ) * 0.4f;
			}
		} else {
			if ( dist > 40.0f )
				mult_abilityRight = 1.0f;
			else {
				mult_abilityRight = 0.1f + Mathf.Clamp01( dist / 40.0f ) * 0.4f;
			}
		}
		
		// Clamping lifts every value below 0.7 to 0.7, so a button reaches 1 only when the cursor
		// is over 40 units out in its quadrant, and only then can CheckInputType fire it.
		abilityLeft.alpha = Mathf.Clamp( mult_abilityLeft, 0.7f, 1.0f );
		abilityUp.alpha = Mathf.Clamp( mult_abilityUp, 0.7f, 1.0f );
		abilityRight.alpha = Mathf.Clamp( mult_abilityRight, 0.7f, 1.0f );
		abilityDown.alpha = Mathf.Clamp( mult_abilityDown, 0.7f, 1.0f );
	}

	void UpdateScreenPos() {
		// Screen depth is dropped and scale reset so the panel sits flat at the unit's scaled
		// screen point.
		Vector3 screenPos = Camera.main.WorldToScreenPoint( selectedUnit.transform.position );
		screenPos.z = 0;
		transform.localPosition = screenPos / Game.Instance.resolutionScale;
		transform.localScale = Vector3.one;
	}
}
