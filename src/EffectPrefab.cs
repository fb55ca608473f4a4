/*
 * Serializable settings that pair an effect prefab with an anchor object, a quantity defaulting to
 * 1 and an offset defaulting to one unit along z.
 */
using UnityEngine;

[System.Serializable]
public class EffectPrefab
{
	public GameObject 	m_anchor		= null;
	public GameObject 	m_prefab		= null;
	public int 			m_quantity 		= 1;
	public Vector3 		m_offset 		= new Vector3( 0, 0, 1 );
}
