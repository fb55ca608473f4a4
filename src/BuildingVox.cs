/// <summary>
/// Resource generator whose only change is tagging its type as IG_VOX.
/// </summary>
public class BuildingVox : BuildingPrimaryResourceGen
{
	protected override void Start()
	{
		base.Start();
		this.m_type = Building.BuildingType.IG_VOX;
	}
}
