/*
 * Draws a reticule over each selectable unit of a player and keeps it on the unit on screen.
 * Activate sets the player and an optional filter and builds the reticules. Update moves them
 * every frame and rebuilds the whole set whenever the player's unit count changes or a tracked
 * unit is gone or dead.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PanelHelpUnitSelect : MonoBehaviour
{
	/// <summary>
	/// Returns true for units that should get a reticule; a null filter accepts every eligible
	/// unit.
	/// </summary>
	public delegate bool UnitFilter(Unit u);

	UnitFilter m_filter;

	PlayerData player;
	Dictionary<Unit, UISprite> sprites;
	/// <summary>
	/// -1 never equals a list count, so a first comparison always triggers a rebuild.
	/// </summary>
	int unitCount = -1;
	
	// Use this for initialization
	void Start() {

	}
	
	public void Activate( PlayerData _player, UnitFilter _filter )
	{
		player = _player;
		m_filter = _filter;
		CreateUnitList();
	} // ()

	void CreateUnitList()
	{
		// Old reticules are destroyed before the dictionary is replaced, so a rebuild leaves no
		// stale markers.
		if(sprites != null)
		{
			foreach(KeyValuePair<Unit, UISprite> kvp in sprites)
			{
				GameObject.Destroy(kvp.Value.gameObject);
			}
		}
		sprites = new Dictionary<Unit, UISprite>();
		
		List<Unit> units = ControllerBattlefield.Instance.GetPlayerUnits(player);
		// Counts all units, filtered or not, because Update compares against the raw list count.
		unitCount = units.Count;
		
		for(int unitIndex = 0; unitIndex < units.Count; unitIndex++)
		{
			Unit unit = units[unitIndex];

			// Small units qualify; a Dreadnought qualifies only while the active command is
			// DA_CMD_ForTheEmperor.
			if (unit.m_unitDefinition.unitSize == UnitDefinition.UnitSize.UNIT_SMALL || (unit.m_unitDefinition.ID == "Dreadnought" && ControllerBattlefield.Instance.activeCommand.CommandID == "DA_CMD_ForTheEmperor"))
            {
				if(m_filter == null || m_filter(unit))
				{
					Vector3 vec = Camera.main.WorldToScreenPoint(unit.transform.position);
					vec.z = 0.0f;
					vec /= Game.Instance.resolutionScale;

					GameObject newSprite = (GameObject)GameObject.Instantiate(ControllerBattlefield.Instance.interfaceController.PrefabSpriteReticule);
					UISprite sprite = newSprite.GetComponent<UISprite>();
					sprite.transform.parent = gameObject.transform;
					sprite.transform.localScale = new Vector3(100.0f,100.0f,1.0f);

					sprite.transform.localPosition = vec;

					sprites.Add(unit, sprite);
				}
			}
		}
	} // ()
	
	void Update() {
		List<Unit> units = ControllerBattlefield.Instance.GetPlayerUnits(player);
		
		if(sprites == null || unitCount != units.Count)
		{
			CreateUnitList();
			return;
		}
		
		foreach(KeyValuePair<Unit, UISprite> kvp in sprites)
		{
			if(kvp.Key == null || kvp.Key.IsAlive() == false)
			{
				// Returns at once: the rebuild already placed fresh reticules, and going on would
				// walk the old dictionary whose sprites were just destroyed.
				CreateUnitList();
				return;
			}

			Vector3 vec = Camera.main.WorldToScreenPoint(kvp.Key.transform.position);
			vec.z = 0.0f;
			vec /= Game.Instance.resolutionScale;
			
			kvp.Value.transform.localPosition = vec;
		}
	} // ()
} // class PanelHelpUnitSelect
