/*
 * Resource generator whose only change is tagging its type as DA_HYPERIOS.
 */
using UnityEngine;

public class BuildingHyperios : BuildingPrimaryResourceGen
{
	protected override void Start()
	{
		base.Start();
		this.m_type = Building.BuildingType.DA_HYPERIOS;
	}
}
