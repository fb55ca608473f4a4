/*
 * Resource generator whose only change is tagging its type as O_BAD_MOON_CAMP.
 */
using UnityEngine;

public class BuildingMoonCamp : BuildingPrimaryResourceGen
{
	protected override void Start()
	{
		base.Start();
		this.m_type = Building.BuildingType.O_BAD_MOON_CAMP;
	}
}
