using UnityEngine;

/// <summary>
/// Holds at most one unit. AddUnit replaces any previous one and RemoveUnit clears it.
/// </summary>
public class TowerComponent : MonoBehaviour
{
    public Unit unit { get; private set; }
    public Vector3 slot;
    
	// Use this for initialization
	void Start ()
    {
	    
	}
	
	// Update is called once per frame
	void Update ()
    {
	    
	}

    public void AddUnit(Unit _unit)
    {
        unit = _unit;
    }

    public void RemoveUnit()
    {
        unit = null;
    }
}
