/*
 * Builds the connector lines of a skill tree between a row of parent tiles and a row of child
 * tiles, using prefabs held by the Skilltree. Connect sorts both rows by local x, centres this
 * object over their combined span and puts a corner or T piece above each tile. It then adds
 * stretched horizontal joins across gaps and flips the whole assembly vertically when an
 * accentuated root is present. Both lists must be filled, with at least one entry each, before
 * Connect runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SkilltreeConnector : MonoBehaviour {
	
	public Skilltree skilltree;
	public Transform root = null; 
	
	public readonly List<Transform> parents = new List<Transform>();
	public readonly List<Transform> children = new List<Transform>();
	
	// Connect node to its children and parents.
	public void Connect()
	{
		// Determines horizontal extent of connectors and nodes.
		parents.Sort(delegate (Transform parent1, Transform parent2) { return Mathf.FloorToInt(parent1.localPosition.x - parent2.localPosition.x); });
		children.Sort(delegate (Transform child1, Transform child2) { return Mathf.FloorToInt(child1.localPosition.x - child2.localPosition.x); });
		
		// start and end are the leftmost and rightmost x over both rows, and the connector is
		// centred between them; its y offset is padding.y plus half a tile height, e.g. 20 and 100
		// give 70, positive with an accentuated root and negative otherwise.
		float start = parents[0].localPosition.x < children[0].localPosition.x ? parents[0].localPosition.x : children[0].localPosition.x;
		float end = parents[parents.Count - 1].localPosition.x > children[children.Count - 1].localPosition.x ? parents[parents.Count - 1].localPosition.x : children[children.Count - 1].localPosition.x;
		
		// Set the position and the connector.
		transform.localPosition = new Vector3(Mathf.Lerp(start, end, 0.5f), (root != null && skilltree.accentuatedRoot ? 1 : -1) * (skilltree.padding.y + skilltree.tileSize.y * 0.5f), 0);
		for(int i = 0; i < children.Count; ++i)
		{
			CreateConnector(i, true);
		}
		// With an accentuated root, parent index 0 gets no connector, so in that case no parent
		// corner piece is made.
		for(int i = (root != null && skilltree.accentuatedRoot ? 1 : 0); i < parents.Count; ++i)
		{
			CreateConnector(i, false);
		}
		
		for(int i = 1; i < children.Count; ++i)
		{
			AddJoin(children[i - 1], children[i]);
		}
		for(int i = 1; i < parents.Count; ++i)
		{
			AddJoin(parents[i - 1], parents[i]);
		}
		// Links the two rows, from the rightmost parent to the leftmost child.
		AddJoin(parents[parents.Count - 1], children[0]);
		
		// Flip the connector if necessary.
		transform.localScale = new Vector3(1, (root != null && skilltree.accentuatedRoot ? -1 : 1), 1);
	}
	
	// Stretched join between two tiles.
	private void AddJoin(Transform t1, Transform t2)
	{
		// A join is needed only when the tiles are not adjacent; with tile width 100 and padding
		// 20, a gap of 120 gets no join and a gap of 240 gets one.
		if(t2.localPosition.x - t1.localPosition.x > skilltree.padding.x + skilltree.tileSize.x)
		{
			GameObject join = Instantiate(skilltree.horPrefab.gameObject) as GameObject;
			
			UIStretchBetween stretch = join.AddComponent<UIStretchBetween>();
			stretch.left = t1;
			stretch.right = t2;
			stretch.paddingLeft  = ((t1 == root ? skilltree.rootSize.x : skilltree.tileSize.x) + skilltree.padding.x) * 0.5f;
			stretch.paddingRight = (skilltree.tileSize.x + skilltree.padding.x) * 0.5f;
			
			// Assigning a parent keeps the world scale, so the prefab's local scale is saved and
			// restored to stay independent of this object's scale.
			Vector3 vec = join.transform.localScale;
			join.transform.parent = transform;
			join.transform.localScale = vec;
			vec = join.transform.localPosition;
			vec.y = -skilltree.connectorHeight;
			vec.z = 0;
			join.transform.localPosition = vec;
		}
	}
	
	// Create connector for parent or child.
	private void CreateConnector(int idx, bool child)
	{
		// Create end/junction bit.
		bool end = (child && idx == children.Count - 1) || (!child && idx == 0);
		List<Transform> family = child ? children : parents;
		
		GameObject connector;
		Transform horz, vert;
        // The last child and the first parent get a single corner piece; every other tile gets a T
        // built from a horizontal and a vertical piece.
        if (end)
        {
            connector = Instantiate(skilltree.cornerPrefab.gameObject) as GameObject;
            horz = vert = connector.transform;            
        }
        else
        {
            GameObject h = Instantiate(skilltree.horPrefab.gameObject) as GameObject;
            GameObject v = Instantiate(skilltree.verPrefab.gameObject) as GameObject;
            connector = new GameObject("T Connector");
            h.transform.parent = connector.transform;
            v.transform.parent = connector.transform;
            v.transform.localPosition = Vector3.zero;
            horz = h.transform;
            vert = v.transform;
        }		
		connector.transform.parent = transform;
		connector.transform.localScale = Vector3.one;
		
		// Flip the second connector of the child.
		if(child && end)
		{
			// Wrapping the child-end corner in a parent with x scale -1 mirrors it, so it turns
			// the opposite way from the parent-end corner.
			GameObject flipper = new GameObject(connector.name + " (Flipped)");
			flipper.transform.parent = transform;
			flipper.transform.localRotation = Quaternion.identity;
			connector.transform.parent = flipper.transform;
			connector.transform.localPosition = Vector3.zero;
			flipper.transform.localScale = new Vector3(-1, 1, 1);
			connector = flipper;
		}
		
		// Resize.
		Vector3 vec = horz.localScale;
		// A T piece spans a full tile plus padding, a corner only half of that.
		vec.x = (skilltree.tileSize.x + skilltree.padding.x) * (end ? 0.5f : 1);
		horz.localScale = vec;
		
		vec = vert.localScale;
		vec.y = skilltree.connectorHeight;
		vert.localScale = vec;
		
		vec = connector.transform.position;
		vec.x = family[idx].position.x;
		connector.transform.position = vec;
		
		if(!end)
		{
			// In a T piece, the horizontal part sits at the bottom of the vertical one.
			horz.localPosition = new Vector3(0, -vert.localScale.y, 0);
		}
		
		vec = connector.transform.localPosition;
		vec.y = 0;
		vec.z = 0;
		connector.transform.localPosition = vec;
	}
}
