/*
 * Builds a horizontal skill tree under this object from rootSkill. Create first lays out one
 * button per reachable skill, left to right from startPos, then links parents to children with
 * SkilltreeConnector objects. Buttons must exist first, since connectors are only made for skills
 * with an entry in buttonsById. Top, Bottom, Left and Right report the tree's extent from the
 * layout settings and the offset left after the last button.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Skilltree : MonoBehaviour
{
	
	public GameObject buttonPrefab;
	public UISprite cornerPrefab, verPrefab, horPrefab;
	public bool allowMultiplayerSkills;
	
	public OrderedSkill rootSkill;
	
	public bool accentuatedRoot = true;
	
	public float connectorHeight = 50f;
	
	public float rootPadding = 50f;
	public Vector2 padding = new Vector2(20f, 20f);
	public Vector2 tileSize = new Vector2(100f, 100f);
	public Vector2 rootSize = new Vector2(250f, 250f);
	public float startPos = -200f;
	
	/// <summary>
	/// Maps skill ID to created button; CreateSkill fills it, and the connector pass and Right read
	/// it.
	/// </summary>
	private Dictionary<String, GameObject> buttonsById = new Dictionary<String, GameObject>();
	/// <summary>
	/// Running x for the next button; after CreateSkillButtons it lies one advance past the last
	/// button.
	/// </summary>
	private float offset;
	/// <summary>
	/// Set when a connector below the root gets a child; makes Bottom leave room for a second
	/// connector row.
	/// </summary>
	private bool hasSubConnections;
	
	public float Top
	{
		get
		{
			if(accentuatedRoot)
			{
				// Example with defaults: 50 + 50 + 20 = 120 for tiles and 125 for the root, so Top
				// is 125.
				float top = tileSize.y * 0.5f + connectorHeight + padding.y;
				float rootTop = rootSize.y * 0.5f;
				return (top < rootTop)? rootTop : top;
			}
			return tileSize.y * 0.5f;
		}
	}
	
	public float Bottom
	{
		get
		{
			if(accentuatedRoot)
			{
				// Defaults without sub-connections: tiles give -50 and the root -125, and the
				// lower value, -125, is returned.
				float bot = -(tileSize.y * 0.5f + (hasSubConnections? connectorHeight + padding.y : 0.0f));				
				float rootBot = rootSize.y * -0.5f;
				return (bot > rootBot)? rootBot : bot;
			}
			return -(tileSize.y * 0.5f + connectorHeight);
		}
	}
	
	public float Left
	{
		get
		{
			return startPos;
		}
	}
	
	public float Right
	{
		get
		{
			// Backs off one advance from offset, giving the x of the last button: startPos -200,
			// the root's 250 + 50 brings offset to 100, a tile's 100 + 20 brings it to 220, and
			// 220 - 120 = 100.
			return offset - (tileSize.x + ((buttonsById.Count == 0 && accentuatedRoot) ? rootPadding : padding.x));
		}
	}
	
	public void Create() 
	{
		CreateSkillButtons();
		CreateSkillConnectors();
	}
	
	public void CreateSkillConnectors()
	{
		// A connector shared by several parents is stored once per parent key, so Connect runs
		// once for each of them.
		Dictionary<String, SkilltreeConnector> conByParentID = new Dictionary<String, SkilltreeConnector>();
		Dictionary<String, SkilltreeConnector> conByChildID = new Dictionary<String, SkilltreeConnector>();
		ConnectToChildren(rootSkill, conByParentID, conByChildID, true);
		foreach (SkilltreeConnector connector in conByParentID.Values) {
			connector.Connect();	
		}
	}
	
	private void ConnectToChildren(OrderedSkill skill, Dictionary<String, SkilltreeConnector> conByParentID, Dictionary<String, SkilltreeConnector> conByChildID, bool root)
	{
		// Skills that got no button are skipped, and recursion stops there.
		if(!buttonsById.ContainsKey(skill.ID))
			return;
		
		// First, find a connector where the parent is the skill
		foreach(OrderedSkill child in skill.children) {
			// If a child already belongs to a connector made for another parent, this skill joins
			// it as one more parent; the conByParentID check keeps it from joining two.
			if(conByChildID.ContainsKey(child.ID) && !conByParentID.ContainsKey(skill.ID) && buttonsById.ContainsKey(child.ID)) {
				SkilltreeConnector con = conByChildID[child.ID];
				con.parents.Add(buttonsById[skill.ID].transform);
				conByParentID.Add(skill.ID, con);
			}
		}
			
		// Then, find a connector where the skill is the child
		foreach(OrderedSkill child in skill.children)
		{
			// Children not yet connected join the connector this skill now owns.
			if(conByParentID.ContainsKey(skill.ID) && !conByChildID.ContainsKey(child.ID) && buttonsById.ContainsKey(child.ID)) {
				SkilltreeConnector con = conByParentID[skill.ID];
				con.children.Add(buttonsById[child.ID].transform);
				conByChildID.Add(child.ID, con);
			}	
		}
		
		// Then, create a new connector where the skill is the parent
		if(!conByParentID.ContainsKey(skill.ID) && skill.children.Count > 0)
		{
			// Reaching here means no child with a button is in conByChildID yet, so each Add below
			// gets a new key; only the root's connector receives the root transform.
			GameObject go = new GameObject("Connector");
			SkilltreeConnector connector = go.AddComponent<SkilltreeConnector>();
			connector.skilltree = this;
			connector.root = (root)? buttonsById[rootSkill.ID].transform : null;
			connector.parents.Add(buttonsById[skill.ID].transform);
			conByParentID.Add(skill.ID, connector);
			for (int i = 0; i < skill.children.Count; i++) {
				if (buttonsById.ContainsKey(skill.children[i].ID)) {
					connector.children.Add(buttonsById[skill.children[i].ID].transform);
					conByChildID.Add(skill.children[i].ID, connector);
					if (!root) {
						hasSubConnections = true;
					}
				}
			}
			go.transform.parent = transform;
			go.transform.localScale = Vector3.one;
		}
		
		// Repeat for all children, too
		foreach(OrderedSkill child in skill.children) {
			ConnectToChildren(child, conByParentID, conByChildID, false);
		}
	}
	
	public void CreateSkillButtons()
	{
		offset = startPos;
		List<OrderedSkill> next = CreateSkill(ref offset, rootSkill, buttonsById);
	}
	
	/// <summary>
	/// Depth-first layout: single-parent children are created right after their parent, advancing
	/// offset. Children with several parents are returned so the caller creates them after its
	/// subtree, further right; at the root they are queued directly. The loop rereads Count, so
	/// skills deferred by those calls are appended and handled in the same loop. Existing buttons,
	/// skills failing HasDLC and disallowed multiplayer skills are skipped.
	/// </summary>
	private List<OrderedSkill> CreateSkill(ref float offset, OrderedSkill skill, Dictionary<String, GameObject> buttonsById)
	{
		List<OrderedSkill> deferredSkills = new List<OrderedSkill>();
		List<OrderedSkill> singleParentSkills = new List<OrderedSkill>();
		if(!buttonsById.ContainsKey(skill.ID) && skill.HasDLC())
		{
			if(!skill.bMultiplayerSkill || allowMultiplayerSkills)
			{
				GameObject button = CreateButton(ref offset, skill);
				buttonsById.Add(skill.ID, button);
		
				// First create all single-parent skills
				foreach(OrderedSkill child in skill.children)
				{
					if(child.parents.Count == 1)
					{
						singleParentSkills.AddRange(CreateSkill(ref offset, child, buttonsById));
					}
					else if(skill == rootSkill)
					{
						singleParentSkills.Add(child);
					}
					else
					{
						deferredSkills.Add(child);
					}
				}
				
				// Then create deferred skills so they are to the right of the tree
				for(int i = 0; i < singleParentSkills.Count; ++i)
				{
					OrderedSkill deferredSkill = singleParentSkills[i];
					singleParentSkills.AddRange(CreateSkill(ref offset, deferredSkill, buttonsById));
				}
			}
		}
		return deferredSkills;
	}
	
	private GameObject CreateButton(ref float offset, OrderedSkill skill)
	{
		GameObject button = (GameObject) Instantiate(buttonPrefab);
		BoxCollider col = (BoxCollider) button.collider;
		bool useRoot = (skill == rootSkill && accentuatedRoot);
		
		button.name = "SkillButton"+skill.ID;		
		
		if(useRoot)
			col.size = new Vector3(rootSize.x, rootSize.y, col.size.z);
		else
			col.size = new Vector3(tileSize.x, tileSize.y, col.size.z);
	
		button.transform.parent = transform;
	    button.transform.localScale = Vector3.one;
        button.transform.localPosition = new Vector3(offset, 0, 0);
		button.GetComponent<SkillButton>().InitData(skill);
		
		UISprite sprite = button.GetComponentInChildren<UISprite>();
		sprite.transform.localScale = new Vector3(col.size.x, col.size.y, sprite.transform.localScale.z);
		
		// Example: a root at -200 with defaults moves offset to 100, then a tile placed at 100
		// moves it to 220.
		offset += col.size.x + ((useRoot)? rootPadding : padding.x);
		return button;
	}
}
