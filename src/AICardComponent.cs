/*
 * When the AI controller is ready, collects each ready card from the AI player's buildings that
 * have a BuildingCardGenerator, adding a random 0 to 1 second delay after each collection.
 */
using UnityEngine;

public class AICardComponent
{
	private ControllerAI AI;
	
	public AICardComponent(ControllerAI _AI)
	{
		AI = _AI;
	}
	
	public void Update()
	{
		if (AI.bReady)
		{
			for(int i = 0; i < AI.player.buildings.Count; i++)
			{
				BuildingCardGenerator bcg = AI.player.buildings[i].GetComponent<BuildingCardGenerator>();
				if(bcg && bcg.bCardReady)
				{
					bcg.CollectCard();
					
					AI.AddDelay (UnityEngine.Random.Range(0.0f,1.0f));
				}
			}
		}
	}
}
