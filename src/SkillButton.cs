/*
 * Drives one skill-tree button. InitData binds it to an OrderedSkill; Start picks the sprite from
 * the skill's state, and Update picks it again whenever the skill's bChanged flag is set, then
 * clears the flag. CreateConnectors and GeneratePieces build connector sprites that join the
 * button to its children on the right and, when the skill has several parents, to those parents on
 * the left. They also hand out positions for the children. InitData has to run before Start,
 * because Start and Update both read the bound skill. Select, Learn and Unlearn pass clicks on to
 * the controller singleton or to the skill.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
/*
	PLACED ON EACH SKILL. EACH ONE MANAGES ITS OWN SKILL STATE. CUSTOM COLLIDER FOR CLICKING, ACCESSED BY THE SKILLTREE CLASS FOR INTERMEDIARY UPDATE PURPOSES
*/
public class SkillButton : MonoBehaviour
{
	/// <summary>
	/// Skill shown by this button; set by InitData and read through skillRef.
	/// </summary>
	private OrderedSkill m_skillRef;
	/// <summary>
	/// Sprite whose name UpdateIcon swaps; Start finds it as the first UISlicedSprite among the
	/// children.
	/// </summary>
	private UISprite skillSprite;
	
	/// <summary>
	/// Skilltree.CreateButton calls this right after instantiating the prefab, before Unity runs
	/// Start, so UpdateIcon sees a bound skill.
	/// </summary>
	public void InitData(OrderedSkill _skill)
	{
		m_skillRef = _skill;
	}
	
	void Start()
	{
		skillSprite = GetComponentInChildren<UISlicedSprite>();
		// Sets the first icon; later changes come from Update when bChanged is raised.
		UpdateIcon();
	}
	
	/// <summary>
	/// Builds the sprite name from the skill's base sprite name plus a suffix for its state:
	/// _locked, _available or _learnt. A name missing from the atlas is only logged and is still
	/// assigned, and the check is skipped when the sprite has no atlas.
	/// </summary>
	void UpdateIcon()
	{
		string icon = string.Empty;
		switch(skillRef.currentState)
		{
		case OrderedSkill.SkillState.SKILL_LOCKED:
			icon = skillRef.spriteName+"_locked";
			if((skillSprite.atlas != null) && (skillSprite.atlas.GetSprite(icon) == null))
			{
				DebugOut.Log("Can't find skill sprite "+icon);
			}
			break;
		
		case OrderedSkill.SkillState.SKILL_AVAILABLE:
			icon = skillRef.spriteName+"_available";
			if((skillSprite.atlas != null) && (skillSprite.atlas.GetSprite(icon) == null))
			{
				DebugOut.Log("Can't find skill sprite "+icon);
			}	
			break;		
			
		case OrderedSkill.SkillState.SKILL_LEARNT:
			icon = skillRef.spriteName+"_learnt";
			if((skillSprite.atlas != null) && (skillSprite.atlas.GetSprite(icon) == null))
			{
				DebugOut.Log("Can't find skill sprite "+icon);
			}
			break;	
		}
		
		skillSprite.spriteName = icon;
	}
	
	/// <summary>
	/// Lays out this skill's children. Only children with exactly one parent that pass HasDLC are
	/// placed here; each is moved to the point GeneratePieces returns for it and flagged bChanged
	/// so its button refreshes. A child with several parents is placed by its own button's
	/// GeneratePieces, at the mean of its parents.
	/// </summary>
	private void CreateConnectors()
	{
		List<OrderedSkill> tmp = new List<OrderedSkill>();
		foreach(OrderedSkill sk in skillRef.children)
		{
			if(sk.parents.Count == 1 && sk.HasDLC())
			{
				tmp.Add(sk);
			}
		}
		
		List<Vector3> positions = GeneratePieces(tmp.Count);
		
		// GeneratePieces returns exactly one position per requested skill, so positions and tmp
		// have the same length and index i pairs them.
		for(int i = 0; i < positions.Count; ++i)
		{
			tmp[i].SetPos(positions[i]);
			tmp[i].bChanged = true;
		}
		
		List<OrderedSkill> allSkills = Game.Instance.activePlayerProfile.faction.battlefieldSkills;
	}
	
	/// <summary>
	/// Instantiates connector sprites as children of this button and returns the local points where
	/// a column of skillNo children should sit. Pieces start just right of the collider edge: a
	/// toTree stub, then a vertical column centred on the button made of a link (even count) or
	/// threeWayOpen (odd count), pairs of threeWayClosed above and below, and a corner at each end.
	/// The left-hand parent pieces add no points.
	/// </summary>
	private List<Vector3> GeneratePieces(int skillNo)
	{
		List<Vector3> localPositions = new List<Vector3>();
		
		GameObject tmp;
		
		Vector3 pos, scale; 
		
		// Stays zero when there is no BoxCollider, so pieces are measured from the button centre
		// instead of its edge.
		Vector3 size = Vector3.zero;
		
		BoxCollider col = GetComponent<BoxCollider>();
		
		if(col != null)
		{
			size = col.size;
		}
		
		int parentSize = m_skillRef.parents.Count;
		// With more than one parent the same layout is drawn mirrored to the left, and the skill
		// itself is moved to the mean of its parents' positions.
		if(parentSize > 1) // USAR ESTO PARA POSICIONAR BIEN EL SKILL
		{
			Vector2 newPos = Vector2.zero;
			
			for(int i = 0; i < parentSize; ++i)
			{
				newPos += m_skillRef.parents[i].pos;
			}
			// Example: parents at x 100 and 300 give newPos.x 200; y is then overwritten with the
			// fixed -25 instead of being averaged.
			newPos /= parentSize;
			newPos.y = -25f;
			
			if(parentSize % 2 == 0)
			{
				//Direct Left
				tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_toTree);
				scale = tmp.transform.localScale;
				// Negating x flips the piece to face left; later offsets use Mathf.Abs of the
				// scale because it is now negative.
				scale.x *= -1;
				tmp.transform.parent = gameObject.transform;
				tmp.transform.localScale = scale;
				pos = tmp.transform.position;
				// Example: a collider 100 wide and a piece 20 wide put the stub 50 + 10 = 60 units
				// left of its starting x, touching the collider's left edge.
				pos.x -= size.x *0.5f + Mathf.Abs(tmp.transform.localScale.x) * 0.5f;
				tmp.transform.localPosition = pos;
				
				//Link Parameter?
				tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_link);
				scale = tmp.transform.localScale;
				scale.x *= -1;
				tmp.transform.parent = gameObject.transform;
				tmp.transform.localScale = scale;
				pos = tmp.transform.position;
				// The link goes one full toTree width further out, so the column starts where the
				// stub ends.
				pos.x -= size.x *0.5f + Mathf.Abs(ControllerSkills.Instance.interfaceController.PrefabConnector_toTree.transform.localScale.x) + Mathf.Abs(tmp.transform.localScale.x) * 0.5f;
				tmp.transform.localPosition = pos;
				
				// Pairs of closed three-way pieces between the centre piece and the corners: 2
				// parents give 0 pairs, 4 give 1, 6 give 2.
				int middleIter = parentSize / 2 - 1; 
				
				//Middle Pieces
				for(int i = 1; i <= middleIter; ++i)
				{
					tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayClosed);
					scale = tmp.transform.localScale;
					scale.x *= -1;
					tmp.transform.parent = gameObject.transform;
					tmp.transform.localScale = scale;
					pos = tmp.transform.position;
					pos.x -= size.x *0.5f + Mathf.Abs(ControllerSkills.Instance.interfaceController.PrefabConnector_toTree.transform.localScale.x) + Mathf.Abs(tmp.transform.localScale.x) * 0.5f;
					// Stacks upward from the link: half the link's height plus i - 0.5 piece
					// heights. With a link 10 high and pieces 20 high that is 15 for i = 1 and 35
					// for i = 2; the mirrored piece below uses the same distance downward.
					pos.y += ControllerSkills.Instance.interfaceController.PrefabConnector_link.transform.localScale.y * 0.5f + tmp.transform.localScale.y * (i - 0.5f);
					tmp.transform.localPosition = pos;
					
					tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayClosed);
					scale = tmp.transform.localScale;
					scale.x *= -1;
					tmp.transform.parent = gameObject.transform;
					tmp.transform.localScale = scale;
					pos = tmp.transform.position;
					pos.x -= size.x *0.5f + Mathf.Abs(ControllerSkills.Instance.interfaceController.PrefabConnector_toTree.transform.localScale.x) + Mathf.Abs(tmp.transform.localScale.x) * 0.5f;
					pos.y -= ControllerSkills.Instance.interfaceController.PrefabConnector_link.transform.localScale.y * 0.5f + tmp.transform.localScale.y * (i - 0.5f);
					tmp.transform.localPosition = pos;
				}
				
				tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_cornerTop);
				scale = tmp.transform.localScale;
				scale.x *= -1;
				tmp.transform.parent = gameObject.transform;
				tmp.transform.localScale = scale;
				pos = tmp.transform.position;
				pos.x -= size.x *0.5f + Mathf.Abs(ControllerSkills.Instance.interfaceController.PrefabConnector_toTree.transform.localScale.x) + Mathf.Abs(tmp.transform.localScale.x) * 0.5f;
				// Corners sit beyond the last middle piece: half the link, plus all middleIter
				// closed pieces, plus half the corner's own height.
				pos.y += ControllerSkills.Instance.interfaceController.PrefabConnector_link.transform.localScale.y * 0.5f + ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayClosed.transform.localScale.y * middleIter + tmp.transform.localScale.y * 0.5f;
				tmp.transform.localPosition = pos;
				
				tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_cornerBottom);
				scale = tmp.transform.localScale;
				scale.x *= -1;
				tmp.transform.parent = gameObject.transform;
				tmp.transform.localScale = scale;
				pos = tmp.transform.position;
				pos.x -= size.x *0.5f + Mathf.Abs(ControllerSkills.Instance.interfaceController.PrefabConnector_toTree.transform.localScale.x) + Mathf.Abs(tmp.transform.localScale.x) * 0.5f;
				pos.y -= ControllerSkills.Instance.interfaceController.PrefabConnector_link.transform.localScale.y * 0.5f + ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayClosed.transform.localScale.y * middleIter + tmp.transform.localScale.y * 0.5f;
				tmp.transform.localPosition = pos;
		
			}
			else // Odd size list
			{
				// Odd parent counts centre the column on a threeWayOpen instead of a link;
				// middleIter uses integer division, so 3 parents give 0 pairs and 5 give 1.
				tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_toTree);
				scale = tmp.transform.localScale;
				scale.x *= -1;
				tmp.transform.parent = gameObject.transform;
				tmp.transform.localScale = scale;
				pos = tmp.transform.position;
				pos.x -= size.x *0.5f + Mathf.Abs(tmp.transform.localScale.x) * 0.5f;
				tmp.transform.localPosition = pos;
				
				tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayOpen);
				scale = tmp.transform.localScale;
				scale.x *= -1;
				tmp.transform.parent = gameObject.transform;
				tmp.transform.localScale = scale;
				pos = tmp.transform.position;
				pos.x -= size.x *0.5f + Mathf.Abs(ControllerSkills.Instance.interfaceController.PrefabConnector_toTree.transform.localScale.x) + Mathf.Abs(tmp.transform.localScale.x) * 0.5f;
				tmp.transform.localPosition = pos;
				
				int middleIter = parentSize / 2 - 1; 
				
				//Middle Pieces
				for(int i = 1; i <= middleIter; ++i)
				{
					tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayClosed);
					scale = tmp.transform.localScale;
					scale.x *= -1;
					tmp.transform.parent = gameObject.transform;
					tmp.transform.localScale = scale;
					pos = tmp.transform.position;
					pos.x -= size.x *0.5f + Mathf.Abs(ControllerSkills.Instance.interfaceController.PrefabConnector_toTree.transform.localScale.x) + Mathf.Abs(tmp.transform.localScale.x) * 0.5f;
					pos.y += ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayOpen.transform.localScale.y * 0.5f + tmp.transform.localScale.y * (i - 0.5f);
					tmp.transform.localPosition = pos;
					
					
					tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayClosed);
					scale = tmp.transform.localScale;
					scale.x *= -1;
					tmp.transform.parent = gameObject.transform;
					tmp.transform.localScale = scale;
					pos = tmp.transform.position;
					pos.x -= size.x *0.5f + Mathf.Abs(ControllerSkills.Instance.interfaceController.PrefabConnector_toTree.transform.localScale.x) + Mathf.Abs(tmp.transform.localScale.x) * 0.5f;
					pos.y -= ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayOpen.transform.localScale.y * 0.5f + tmp.transform.localScale.y * (i - 0.5f);
					tmp.transform.localPosition = pos;
				}
				
				tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_cornerTop);
				scale = tmp.transform.localScale;
				scale.x *= -1;
				tmp.transform.parent = gameObject.transform;
				tmp.transform.localScale = scale;
				pos = tmp.transform.position;
				pos.x -= size.x *0.5f + Mathf.Abs(ControllerSkills.Instance.interfaceController.PrefabConnector_toTree.transform.localScale.x) + Mathf.Abs(tmp.transform.localScale.x) * 0.5f;
				pos.y += ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayOpen.transform.localScale.y * 0.5f + ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayClosed.transform.localScale.y * middleIter + tmp.transform.localScale.y * 0.5f;
				tmp.transform.localPosition = pos;
				
				tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_cornerBottom);
				scale = tmp.transform.localScale;
				scale.x *= -1;
				tmp.transform.parent = gameObject.transform;
				tmp.transform.localScale = scale;
				// Only this bottom corner gets an explicit rotation, -90 degrees about z.
				tmp.transform.rotation = Quaternion.Euler(0f, 0f, -90f);
				pos = tmp.transform.position;
				pos.x -= size.x *0.5f + Mathf.Abs(ControllerSkills.Instance.interfaceController.PrefabConnector_toTree.transform.localScale.x) + Mathf.Abs(tmp.transform.localScale.x) * 0.5f;
				pos.y -= ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayOpen.transform.localScale.y * 0.5f + ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayClosed.transform.localScale.y * middleIter + tmp.transform.localScale.y * 0.5f;
				tmp.transform.localPosition = pos;
			}
			// Raising bChanged makes this button's Update refresh the icon on the next frame.
			m_skillRef.SetPos(newPos);
			m_skillRef.bChanged = true;
		}
		
		// Zero children draws nothing and returns an empty list.
		if(skillNo == 0)
		{
		}
		else if(skillNo == 1)
		{
			// A single child gets one straight piece and no column.
			tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_direct);
			scale = tmp.transform.localScale;
			tmp.transform.parent = gameObject.transform;
			tmp.transform.localScale = scale;
			pos = tmp.transform.position;
			pos.x += size.x *0.5f + tmp.transform.localScale.x * 0.5f;
			tmp.transform.localPosition = pos;
			// Each returned point lies another half collider width plus half the piece width
			// beyond the piece centre, e.g. a piece at 60 with collider 100 and piece width 20
			// gives 60 + 50 + 10 = 120. The y is the piece's own y, so the child lines up with it.
			localPositions.Add(new Vector3(pos.x + size.x*0.5f + tmp.transform.localScale.x * 0.5f, pos.y, 0f));
		}
		else if(skillNo % 2 == 0)
		{
			//Direct Right
			tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_toTree);
			scale = tmp.transform.localScale;
			tmp.transform.parent = gameObject.transform;
			tmp.transform.localScale = scale;
			pos = tmp.transform.position;
			pos.x += size.x *0.5f + tmp.transform.localScale.x * 0.5f;
			tmp.transform.localPosition = pos;
			
			//Link Parameter?
			tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_link);
			scale = tmp.transform.localScale;
			tmp.transform.parent = gameObject.transform;
			tmp.transform.localScale = scale;
			pos = tmp.transform.position;
			pos.x += size.x *0.5f + ControllerSkills.Instance.interfaceController.PrefabConnector_toTree.transform.localScale.x + tmp.transform.localScale.x * 0.5f;
			tmp.transform.localPosition = pos;
			
			// An even count returns 2 points per middle pair plus 2 for the corners, i.e. 2 ×
			// (skillNo / 2 − 1) + 2 = skillNo; 4 children give 1 pair and 2 corners.
			int middleIter = skillNo / 2 - 1; 
			
			//Middle Pieces
			for(int i = 1; i <= middleIter; ++i)
			{
				tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayClosed);
				scale = tmp.transform.localScale;
				tmp.transform.parent = gameObject.transform;
				tmp.transform.localScale = scale;
				pos = tmp.transform.position;
				pos.x += size.x *0.5f + ControllerSkills.Instance.interfaceController.PrefabConnector_toTree.transform.localScale.x + tmp.transform.localScale.x * 0.5f;
				pos.y += ControllerSkills.Instance.interfaceController.PrefabConnector_link.transform.localScale.y * 0.5f + tmp.transform.localScale.y * (i - 0.5f);
				tmp.transform.localPosition = pos;
				localPositions.Add(new Vector3(pos.x + size.x*0.5f + tmp.transform.localScale.x * 0.5f, pos.y, 0f));
				
				tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayClosed);
				scale = tmp.transform.localScale;
				tmp.transform.parent = gameObject.transform;
				tmp.transform.localScale = scale;
				pos = tmp.transform.position;
				pos.x += size.x *0.5f + ControllerSkills.Instance.interfaceController.PrefabConnector_toTree.transform.localScale.x + tmp.transform.localScale.x * 0.5f;
				pos.y -= ControllerSkills.Instance.interfaceController.PrefabConnector_link.transform.localScale.y * 0.5f + tmp.transform.localScale.y * (i - 0.5f);
				tmp.transform.localPosition = pos;
				localPositions.Add(new Vector3(pos.x + size.x*0.5f + tmp.transform.localScale.x * 0.5f, pos.y, 0f));
			}
			
			tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_cornerTop);
			scale = tmp.transform.localScale;
			tmp.transform.parent = gameObject.transform;
			tmp.transform.localScale = scale;
			pos = tmp.transform.position;
			pos.x += size.x *0.5f + ControllerSkills.Instance.interfaceController.PrefabConnector_toTree.transform.localScale.x + tmp.transform.localScale.x * 0.5f;
			pos.y += ControllerSkills.Instance.interfaceController.PrefabConnector_link.transform.localScale.y * 0.5f + ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayClosed.transform.localScale.y * middleIter + tmp.transform.localScale.y * 0.5f;
			tmp.transform.localPosition = pos;
			// The top child sits at the corner's outer edge, pulled back toward the centre by the
			// controller's currentCornerPieceOffset.y.
			float tmpY = pos.y + tmp.transform.localScale.y * 0.5f - ControllerSkills.Instance.interfaceController.currentCornerPieceOffset.y;
			localPositions.Add(new Vector3(pos.x + size.x*0.5f + tmp.transform.localScale.x * 0.5f, tmpY, 0f));
			
			tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_cornerBottom);
			scale = tmp.transform.localScale;
			tmp.transform.parent = gameObject.transform;
			tmp.transform.localScale = scale;
			pos = tmp.transform.position;
			pos.x += size.x *0.5f + ControllerSkills.Instance.interfaceController.PrefabConnector_toTree.transform.localScale.x + tmp.transform.localScale.x * 0.5f;
			pos.y -= ControllerSkills.Instance.interfaceController.PrefabConnector_link.transform.localScale.y * 0.5f + ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayClosed.transform.localScale.y * middleIter + tmp.transform.localScale.y * 0.5f;
			tmp.transform.localPosition = pos;
			// Mirror of the top corner: the outer edge lies downward, and the offset is added
			// back.
			tmpY = pos.y - tmp.transform.localScale.y * 0.5f + ControllerSkills.Instance.interfaceController.currentCornerPieceOffset.y;
			localPositions.Add(new Vector3(pos.x + size.x*0.5f + tmp.transform.localScale.x * 0.5f, tmpY, 0f));
		}
		else // Odd size list
		{
			tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_toTree);
			scale = tmp.transform.localScale;
			tmp.transform.parent = gameObject.transform;
			tmp.transform.localScale = scale;
			pos = tmp.transform.position;
			pos.x += size.x *0.5f + tmp.transform.localScale.x * 0.5f;
			tmp.transform.localPosition = pos;
			
			tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayOpen);
			scale = tmp.transform.localScale;
			tmp.transform.parent = gameObject.transform;
			tmp.transform.localScale = scale;
			pos = tmp.transform.position;
			pos.x += size.x *0.5f + ControllerSkills.Instance.interfaceController.PrefabConnector_toTree.transform.localScale.x + tmp.transform.localScale.x * 0.5f;
			tmp.transform.localPosition = pos;
			// The open centre piece supplies the odd count's middle child, so 1 + 2 × (skillNo / 2
			// − 1) + 2 = skillNo; 3 children give the centre plus 2 corners.
			localPositions.Add(new Vector3(pos.x + size.x*0.5f + tmp.transform.localScale.x * 0.5f, pos.y, 0f));
			
			int middleIter = skillNo / 2 - 1; 
			
			//Middle Pieces
			for(int i = 1; i <= middleIter; ++i)
			{
				tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayClosed);
				scale = tmp.transform.localScale;
				tmp.transform.parent = gameObject.transform;
				tmp.transform.localScale = scale;
				pos = tmp.transform.position;
				pos.x += size.x *0.5f + ControllerSkills.Instance.interfaceController.PrefabConnector_toTree.transform.localScale.x + tmp.transform.localScale.x * 0.5f;
				pos.y += ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayOpen.transform.localScale.y * 0.5f + tmp.transform.localScale.y * (i - 0.5f);
				tmp.transform.localPosition = pos;
				localPositions.Add(new Vector3(pos.x + size.x*0.5f + tmp.transform.localScale.x * 0.5f, pos.y, 0f));
				
				tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayClosed);
				scale = tmp.transform.localScale;
				tmp.transform.parent = gameObject.transform;
				tmp.transform.localScale = scale;
				pos = tmp.transform.position;
				pos.x += size.x *0.5f + ControllerSkills.Instance.interfaceController.PrefabConnector_toTree.transform.localScale.x + tmp.transform.localScale.x * 0.5f;
				pos.y -= ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayOpen.transform.localScale.y * 0.5f + tmp.transform.localScale.y * (i - 0.5f);
				tmp.transform.localPosition = pos;
				localPositions.Add(new Vector3(pos.x + size.x*0.5f + tmp.transform.localScale.x * 0.5f, pos.y, 0f));
			}
			
			tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_cornerTop);
			scale = tmp.transform.localScale;
			tmp.transform.parent = gameObject.transform;
			tmp.transform.localScale = scale;
			pos = tmp.transform.position;
			pos.x += size.x *0.5f + ControllerSkills.Instance.interfaceController.PrefabConnector_toTree.transform.localScale.x + tmp.transform.localScale.x * 0.5f;
			pos.y += ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayOpen.transform.localScale.y * 0.5f + ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayClosed.transform.localScale.y * middleIter + tmp.transform.localScale.y * 0.5f;
			tmp.transform.localPosition = pos;
			float tmpY = pos.y + tmp.transform.localScale.y * 0.5f - ControllerSkills.Instance.interfaceController.currentCornerPieceOffset.y;
			localPositions.Add(new Vector3(pos.x + size.x*0.5f + tmp.transform.localScale.x * 0.5f, tmpY, 0f));
			
			tmp = (GameObject) GameObject.Instantiate(ControllerSkills.Instance.interfaceController.PrefabConnector_cornerBottom);
			scale = tmp.transform.localScale;
			tmp.transform.parent = gameObject.transform;
			tmp.transform.localScale = scale;
			pos = tmp.transform.position;
			pos.x += size.x *0.5f + ControllerSkills.Instance.interfaceController.PrefabConnector_toTree.transform.localScale.x + tmp.transform.localScale.x * 0.5f;
			pos.y -= ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayOpen.transform.localScale.y * 0.5f + ControllerSkills.Instance.interfaceController.PrefabConnector_threeWayClosed.transform.localScale.y * middleIter + tmp.transform.localScale.y * 0.5f;
			tmp.transform.localPosition = pos;
			tmpY = pos.y - tmp.transform.localScale.y * 0.5f + ControllerSkills.Instance.interfaceController.currentCornerPieceOffset.y;
			localPositions.Add(new Vector3(pos.x + size.x*0.5f + tmp.transform.localScale.x * 0.5f, tmpY, 0f));
		}
		
		return localPositions;
	}
	
	/// <summary>
	/// Polls the skill's flag every frame; clearing it right after the refresh means each raise
	/// causes one icon update.
	/// </summary>
	void Update()
	{
		if(m_skillRef.bChanged)
		{
			UpdateIcon();
			m_skillRef.bChanged = false;
		}
	}
	
	public void Select()
	{
		ControllerSkills.Instance.SelectSkill(this);
	}
	
	/// <summary>
	/// The icon is redrawn only once bChanged is set on the skill, which Update checks.
	/// </summary>
	public void Learn()
	{
		skillRef.Learn(true);
	}
	
	public void Unlearn()
	{
		skillRef.UnLearn();
	}
	
	/// <summary>
	/// Read-only access to the bound skill; null until InitData runs.
	/// </summary>
	public OrderedSkill skillRef { get { return m_skillRef; } }
}
