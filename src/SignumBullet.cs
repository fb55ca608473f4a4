/*
 * Damages and stuns each unit within radius of a bullet while its sprite is visible. The bullet
 * starts inactive and becomes active on the first frame its SpriteRenderer is enabled. It then
 * tests overlaps every frame until the sprite is disabled, when Destroy(this) removes this
 * component. touchedUnits limits each unit to one hit per bullet.
 */
using UnityEngine;
using System.Collections.Generic;

public class SignumBullet : MonoBehaviour {

	public enum SignumBulletType {HEAVY_BOLTER_BULLET, PLASMA_CANNON_BULLET};

	private SpriteRenderer spriteRenderer;
	public SignumBulletType bulletType;
	public float radius = 0.5f;
	public float damage = 30.0f;
	public float armorPenetration = 0.2f;
	public float stunTime = 10.0f;
	private bool bActive;
	private List<Unit> touchedUnits;

	// Use this for initialization
	void Start () {
		spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		touchedUnits = new List<Unit>();
		bActive = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(!bActive){
			if(spriteRenderer.enabled == true)
				Activate();
		}
		else{
			CheckCollisions();
			if(spriteRenderer.enabled == false)
				Destroy(this);
		}
	}

	private void Activate(){
		bActive = true;
	}
	private void CheckCollisions(){
		// Centered at y = 0 under the bullet, so the bullet's height does not matter.
		Collider[] cols = Physics.OverlapSphere(new Vector3(this.transform.position.x, 
		                                                    0, 
		                                                    this.transform.position.z), radius);
		foreach(Collider col in cols){
			if(col.gameObject.GetComponent<Unit>() != null){
				Unit unit = col.gameObject.GetComponent<Unit>();
				if(!touchedUnits.Contains(unit)){
					// Armor penetration is passed before damage.
					unit.DecreaseArmoredHealth(armorPenetration, damage);
					unit.Stun(stunTime);
					touchedUnits.Add(unit);
				}
			}
		}
	}
}
