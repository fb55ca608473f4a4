/*
 * Lays skill buttons out in a horizontal row under this transform. Each AddSkill instantiates the
 * prefab, sizes its collider and sprite to tileSize, places it at the running offset and advances
 * the offset by the tile width plus padding.
 */
using UnityEngine;

public class SkillList : MonoBehaviour
{
	public GameObject buttonPrefab;
	
	private float offset = 0;
	
	public Vector2 tileSize = new Vector2(100,100);
	public float padding = 20;
	
	public float Top
	{ get { return tileSize.y; } }
	public float Bottom
	{ get { return -tileSize.y; } }
	public float Left
	{ get { return 0; } }
	/// <summary>
	/// The x of the last button added: with width 100 and padding 20, three buttons leave offset
	/// 360 and Right 240.
	/// </summary>
	public float Right
	{ get { return (offset - (tileSize.x + padding)); } }
	
	public void AddSkill(OrderedSkill skill)
	{
		GameObject qdObject = GameObject.Instantiate(buttonPrefab) as GameObject;
		BoxCollider col = (BoxCollider)qdObject.collider;
		
		qdObject.name = "SkillButton" + skill.ID;
		col.size = new Vector3(tileSize.x, tileSize.y, col.size.z);
		
		qdObject.transform.parent = transform;
		
		qdObject.transform.localScale = Vector3.one;
		qdObject.transform.localPosition = new Vector3(offset, 0, 0);
		
		SkillButton sb = qdObject.GetComponent<SkillButton>();
		sb.InitData(skill);
		
		UISprite sprite = qdObject.GetComponentInChildren<UISprite>();
			// The sprite is scaled to the collider size set above, so both match tileSize.
			sprite.transform.localScale = new Vector3(col.size.x, col.size.y, sprite.transform.localScale.z);
		
		offset += col.size.x + padding;
	}
}
