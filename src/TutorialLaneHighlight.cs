/*
 * Pulses battlefield lanes during a tutorial. OnEnable picks lanes from ControllerBattlefield by
 * the chosen mode. Update pulses each picked lane once per real-time second. OnDisable drops the
 * list. The choice is made only on enable, so lanes whose units change later are not re-picked.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialLaneHighlight : MonoBehaviour 
{
	/// <summary>
	/// The first five values equal lane indices 0 to 4.
	/// </summary>
	public enum LaneToHighlight
	{
		LTH_LANE_0,
		LTH_LANE_1,
		LTH_LANE_2,
		LTH_LANE_3,
		LTH_LANE_4,
		LTH_LANE_ENEMY,
		LTH_LANE_FRIENDLY,
		LTH_LANE_ALL
	};
	
	public LaneToHighlight		m_laneToHighlight;
	
	private List<LaneScript>	m_lanesToHighlight;
	private float				m_pulseTimer;

	// Update is called once per frame
	void Update () 
	{
		// Real time keeps slow motion from changing the pulse rate. Because OnEnable sets the
		// timer, the first pulse comes one second after enabling.
		if((Time.realtimeSinceStartup - m_pulseTimer) > 1.0f)
		{
			foreach(LaneScript lane in m_lanesToHighlight)
			{
				 lane.Pulse();
			}
			m_pulseTimer = Time.realtimeSinceStartup;
		}
	}
	
	private void OnEnable()
	{
		m_lanesToHighlight = new List<LaneScript>();
		
		for(int i = 0; i < ControllerBattlefield.Instance.lanes.Length; ++i)
		{
			LaneScript curLane = ControllerBattlefield.Instance.lanes[i];
			switch(m_laneToHighlight)
			{
				case LaneToHighlight.LTH_LANE_0:
				case LaneToHighlight.LTH_LANE_1:
				case LaneToHighlight.LTH_LANE_2:
				case LaneToHighlight.LTH_LANE_3:
				case LaneToHighlight.LTH_LANE_4:
					// For example, LTH_LANE_2 casts to 2 and picks lanes[2] only.
					if(i == ((int)m_laneToHighlight))
					{
						m_lanesToHighlight.Add(curLane);
					}
					break;
				case LaneToHighlight.LTH_LANE_FRIENDLY:
					// Friendly lanes have units of the active player, and enemy lanes have units
					// of the other player.
					if(curLane.AnyUnitsOnLane(ControllerBattlefield.Instance.activePlayer))
					{
						m_lanesToHighlight.Add(curLane);
					}
					break;
				case LaneToHighlight.LTH_LANE_ENEMY:
					if(curLane.AnyUnitsOnLane(ControllerBattlefield.Instance.notActivePlayer))
					{
						m_lanesToHighlight.Add(curLane);
					}
					break;
				case LaneToHighlight.LTH_LANE_ALL:
					m_lanesToHighlight.Add(curLane);
					break;
			}
		}
		
		m_pulseTimer = Time.realtimeSinceStartup;
	}
	
	private void OnDisable()
	{
		m_lanesToHighlight = null;
	}
}
