/*
 * Places an AI player's buildings one at a time from a queue ordered by priority. The constructor
 * builds the queue once. Each Update while the AI is ready builds the head of the queue on a
 * random free plot, drops that entry and passes a short delay to the AI. Building stops once the
 * queue is empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AIConstructionComponent
{
    public AIConstructionComponent( ControllerAI _AI )
    {
        AI = _AI;
        //Make a local copy of the remaining buildings
        remainingBuildings = new List<AIBuildingDefinition>();

        for ( int i = 0; i < AI.aiDefinition.buildings.Count; i++ )
        {
            // Each entry is a new AIBuildingDefinition, and removing entries from this list never
            // touches AI.aiDefinition.buildings.
            remainingBuildings.Add( new AIBuildingDefinition( AI.aiDefinition.buildings[i] ) );
        }

        // Shuffling before the ascending priority sort varies the order among equal priorities.
        // The lowest priority value ends up at index 0 and is built first.
        remainingBuildings = Utilities.Shuffle( remainingBuildings );
        remainingBuildings.Sort( delegate( AIBuildingDefinition b1, AIBuildingDefinition b2 )
        {
            return b1.priority.CompareTo( b2.priority );
        } );
    }

    public void Update()
    {
        if ( AI.bReady == true )
        {
            //Get free building plot
            List<BuildingPlot> FreePlots = new List<BuildingPlot>();
            for ( int i = 0; i < AI.player.buildings.Count; i++ )
            {
                if ( AI.player.buildings[i].GetComponent<BuildingPlot>() != null )
                {
                    FreePlots.Add( AI.player.buildings[i].GetComponent<BuildingPlot>() );
                }
            }

            //Build building - no building at the moment
            if ( FreePlots.Count > 0 && remainingBuildings.Count > 0 )
            {
                // Random.Range with int bounds excludes the maximum, so this picks an index from 0
                // to Count-1.
                BuildingPlot Plot = FreePlots[UnityEngine.Random.Range( 0, FreePlots.Count )];

                //Create buildinginstance prefab
                ControllerBattlefield.Instance.Build( Plot, NetworkSyncer.Instance.GetAssetReference( remainingBuildings[0].prefabID ) );
                remainingBuildings.RemoveAt( 0 );
                AI.AddDelay( UnityEngine.Random.Range( 0.25f, 1.0f ) );
            }
        }
    }

    private ControllerAI AI;
    private List<AIBuildingDefinition> remainingBuildings;
}
