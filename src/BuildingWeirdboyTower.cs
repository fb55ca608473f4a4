/*
 * Command building that also draws a beam effect from a spell node to a world position. Initialise
 * runs the base command setup, then finds the "Spell_FX_Node" child and its beam component and
 * hides the node. CreateBeamTo sends the target through NetworkFunction to CreateBeamToInternal,
 * which shows the node, aims it and stretches the beam.
 */
using System;
using UnityEngine;

public class BuildingWeirdboyTower : BuildingCommands
{
	public Transform spellFXNode;
	public AnimatedTextureExtendedUV beamEffect;

	public override void Initialise(string newName, LaneScript myLane, PlayerData myPlayer)
	{
		base.Initialise(newName, myLane, myPlayer);
		this.spellFXNode = base.transform.Find("Spell_FX_Node");
		// The true argument includes inactive children; at least one beam component must exist
		// under the node or the index throws.
		this.beamEffect = this.spellFXNode.gameObject.GetComponentsInChildren<AnimatedTextureExtendedUV>(true)[0];
		this.spellFXNode.gameObject.SetActive(false);
	}

	protected override void Start()
	{
		base.Start();
		this.m_type = Building.BuildingType.O_WEIRDBOY_TOWER;
	}

	public void CreateBeamTo(Vector3 pos)
	{
		base.NetworkFunction("CreateBeamToInternal", new object[]
		{
			pos
		});
	}

	private void CreateBeamToInternal(Vector3 pos)
	{
		// The node stays visible after the first beam; nothing here hides it again.
		if (!this.spellFXNode.gameObject.activeSelf)
		{
			this.spellFXNode.gameObject.SetActive(true);
		}
		Vector3 vector = pos - this.spellFXNode.position;
		float d = vector.magnitude;
		vector.Normalize();
		this.spellFXNode.transform.forward = vector;
		// The beam's x scale equals the distance, so a target 12 units away gives scale (12, 1,
		// 1).
		this.beamEffect.transform.localScale = new Vector3(d, 1f, 1f);
		this.beamEffect.Restart();
	}
}
