/*
 * Colours a row of segment sprites to show each faction's territory share. Each percentage is
 * rounded to the nearest 10, and any gap from 100 is split between Imperial Guard (floor) and Orks
 * (ceiling). Every 5 points then becomes one segment, so 100 fills 20 segments. Dark Angels and
 * Imperial segments come first, with Dark Angels on even indices while both remain, and every
 * remaining segment is coloured for the Orks.
 */
using UnityEngine;

public class FactionTerritoryMap : MonoBehaviour
{
	public UISlicedSprite[] m_territorySegments = new UISlicedSprite[20];
	public Color m_darkAngelsColour;
	public Color m_OrksColour;
	public Color m_ImperialGuardColour;
	
	public void SetMapTerritoryPercentage( float DAPercent, float OPercent, float IPercent )
	{
		int DAQuarter = (int)Mathf.Round(DAPercent / 10)*10;
		int OrkQuarter = (int)Mathf.Round(OPercent / 10)*10;
		int ImperialQuarter = (int)Mathf.Round(IPercent / 10)*10;
		
		if( DAQuarter %10 != 0 )
		{
			DAQuarter -= DAQuarter%10;
		}
		
		
		int sum = DAQuarter + OrkQuarter + ImperialQuarter;
		
		// Example: 34, 33 and 33 round to 30 each, for a sum of 90. The missing 10 gives Imperial
		// and Orks 5 each, so there are 6 Dark Angels segments and 7 Imperial ones. Indices 0 to
		// 11 alternate between them, index 12 goes to Imperial, and indices 13 to 19 go to the
		// Orks.
		if( sum != 100 )
		{
			float missingPercent = 100 - sum;
			
			
			ImperialQuarter += Mathf.FloorToInt( missingPercent * 0.5f );
			OrkQuarter += Mathf.CeilToInt( missingPercent * 0.5f );
		}
		
		int darkAngelSegments = DAQuarter / 5;
		int imperialSegments = ImperialQuarter / 5;
		
		int currentImperialCount = imperialSegments;
		
		int currentDarkAngelsCount = darkAngelSegments;
		
		for( int i = 0; i < m_territorySegments.Length; ++i )
		{
			if( i < ( imperialSegments + darkAngelSegments ) )
			{
				if( currentDarkAngelsCount > 0 && ( i % 2 == 0 || currentImperialCount == 0 ) )
				{
					currentDarkAngelsCount -= 1;
					m_territorySegments[i].color = m_darkAngelsColour;
				}
				else
				{
					currentImperialCount -= 1;
					m_territorySegments[i].color = m_ImperialGuardColour;
				}
			}
			else
			{
				m_territorySegments[i].color = m_OrksColour;
			}
		}
	}
}
