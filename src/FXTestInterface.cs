/*
 * Drives a test panel for particle effects: an index walks through m_effectPrefabs, and the
 * left/right handlers change the current entry's quantity or x/y/z offset, then refresh the labels
 * from that entry. Each change happens only when CurrentValid reports the index in range with both
 * prefab and anchor set; otherwise values stay as they are and the value labels keep their
 * previous text. SpawnParticles replaces any earlier batch with a new root object holding, for
 * every usable entry, m_quantity instances laid out from its anchor in steps of m_offset.
 */
using UnityEngine;


public class FXTestInterface : MonoBehaviour
{

	// Effects to iterate over
	public EffectPrefab[] m_effectPrefabs;
	
	// Labels showing the current effect's settings
	public UILabel m_prefabNameLabel;
	public UILabel m_quantityLabel;
	public UILabel m_distanceOffsetXLabel;
	public UILabel m_distanceOffsetYLabel;
	public UILabel m_distanceOffsetZLabel;
	
	// Storage index for the current iteration object
	int m_currentObjectIndex;
	
	/// <summary>
	/// Parent of the latest spawned batch, so the whole batch goes away by destroying this one
	/// object.
	/// </summary>
	GameObject m_effectRootObject;

	// Value by which to increment/decrement values due to user input
	readonly float DISTANCE_IMCREMENT = 0.2f;

	void Start()
	{
		m_currentObjectIndex = 0;
		
		if(CurrentValid())
			m_prefabNameLabel.text = m_effectPrefabs[m_currentObjectIndex].m_prefab.name;
		else
			m_prefabNameLabel.text = "Invalid!";
		
		RefreshQuantityLabel();
		RefreshDistanceOffsetLabels();
	} // end Start()
	
	void OnEffectLeft()
	{
		// Stepping left from 0 wraps to the last entry; with an empty array the index becomes -1,
		// which CurrentValid rejects, so the label shows "Invalid!".
		m_currentObjectIndex--;
		if(m_currentObjectIndex < 0)
			m_currentObjectIndex = m_effectPrefabs.Length - 1;
		
		if(CurrentValid())
			m_prefabNameLabel.text = m_effectPrefabs[m_currentObjectIndex].m_prefab.name;
		else
			m_prefabNameLabel.text = "Invalid!";
		
		RefreshQuantityLabel();
		RefreshDistanceOffsetLabels();
	} // end OnEffectLeft()
	
	void OnEffectRight()
	{
		// Wraps right by modulo, e.g. index 2 in a three-entry array becomes 0.
		m_currentObjectIndex = (m_currentObjectIndex + 1) % m_effectPrefabs.Length;
		
		if(CurrentValid())
			m_prefabNameLabel.text = m_effectPrefabs[m_currentObjectIndex].m_prefab.name;
		else
			m_prefabNameLabel.text = "Invalid!";
		
		RefreshQuantityLabel();
		RefreshDistanceOffsetLabels();
	} // end OnEffectRight()
	
	void OnQuantityLeft()
	{
		// Quantity is floored at 0, and an entry with quantity 0 spawns nothing.
		if(CurrentValid())
			m_effectPrefabs[m_currentObjectIndex].m_quantity = Mathf.Max(m_effectPrefabs[m_currentObjectIndex].m_quantity - 1, 0);
		
		RefreshQuantityLabel();
	} // end OnQuantityLeft()
	
	void OnQuantityRight()
	{
		if(CurrentValid())
			m_effectPrefabs[m_currentObjectIndex].m_quantity += 1;
		
		RefreshQuantityLabel();
	} // end OnQuantityRight()
	
	void OnDistanceOffsetXLeft()
	{
		// Each press moves the offset by DISTANCE_IMCREMENT, 0.2 units, on one axis.
		if(CurrentValid())
			m_effectPrefabs[m_currentObjectIndex].m_offset.x -= DISTANCE_IMCREMENT;
		
		RefreshDistanceOffsetLabels();
	} // end OnDistanceOffsetXLeft()
	
	void OnDistanceOffsetXRight()
	{
		if(CurrentValid())
			m_effectPrefabs[m_currentObjectIndex].m_offset.x += DISTANCE_IMCREMENT;
		
		RefreshDistanceOffsetLabels();
	} // end OnDistanceOffsetXRight()
	
	void OnDistanceOffsetYLeft()
	{
		if(CurrentValid())
			m_effectPrefabs[m_currentObjectIndex].m_offset.y -= DISTANCE_IMCREMENT;
		
		RefreshDistanceOffsetLabels();
	} // end OnDistanceOffsetYLeft()
	
	void OnDistanceOffsetYRight()
	{
		if(CurrentValid())
			m_effectPrefabs[m_currentObjectIndex].m_offset.y += DISTANCE_IMCREMENT;
		
		RefreshDistanceOffsetLabels();
	} // end OnDistanceOffsetYRight()
	
	void OnDistanceOffsetZLeft()
	{
		if(CurrentValid())
			m_effectPrefabs[m_currentObjectIndex].m_offset.z -= DISTANCE_IMCREMENT;
		
		RefreshDistanceOffsetLabels();
	} // end OnDistanceOffsetZLeft()
	
	void OnDistanceOffsetZRight()
	{
		if(CurrentValid())
			m_effectPrefabs[m_currentObjectIndex].m_offset.z += DISTANCE_IMCREMENT;
		
		RefreshDistanceOffsetLabels();
	} // end OnDistanceOffsetZRight()
	
	void RefreshQuantityLabel()
	{
		if(CurrentValid())
			m_quantityLabel.text = m_effectPrefabs[m_currentObjectIndex].m_quantity.ToString();
	} // end RefreshQuantityLabel()
	
	void RefreshDistanceOffsetLabels()
	{
		if(CurrentValid())
		{
			Vector3 offset = m_effectPrefabs[m_currentObjectIndex].m_offset;
			m_distanceOffsetXLabel.text = offset.x.ToString();
			m_distanceOffsetYLabel.text = offset.y.ToString();
			m_distanceOffsetZLabel.text = offset.z.ToString();
		}
	} // end RefreshDistanceOffsetLabels()
	
	// the current effect is usable if it is in range and has both a prefab and an anchor
	bool CurrentValid()
	{
		if(m_currentObjectIndex < 0 || m_currentObjectIndex >= m_effectPrefabs.Length)
			return false;
		
		if(m_effectPrefabs[m_currentObjectIndex].m_prefab == null || m_effectPrefabs[m_currentObjectIndex].m_anchor == null)
			return false;
		
		return true;
	} // end CurrentValid()
	
	void SpawnParticles()
	{
		// throw away whatever was spawned last time
		if(m_effectRootObject)
			DestroyImmediate(m_effectRootObject);
		
		m_effectRootObject = new GameObject("effectRootObject");
		
		foreach(EffectPrefab effect in m_effectPrefabs)
		{
			// Entries lacking a prefab or anchor are skipped, the same rule CurrentValid applies.
			if(effect.m_prefab == null || effect.m_anchor == null)
				continue;
			
			Transform anchorTransform = effect.m_anchor.gameObject.transform;
			Vector3 position = anchorTransform.position;
			
			// Each instance is placed one offset further on: quantity 3 with offset (0.2, 0, 0)
			// puts them at the anchor, +0.2 and +0.4 on x, all with the anchor's rotation.
			for(int remaining = effect.m_quantity; remaining > 0; remaining--)
			{
				GameObject spawned = (GameObject)Instantiate(effect.m_prefab, position, anchorTransform.rotation);
				// Starts the first ParticleSystem found on the instance or its children.
				spawned.GetComponentInChildren<ParticleSystem>().Play();
				spawned.transform.parent = m_effectRootObject.transform;
				
				position += effect.m_offset;
			}
		}
	} // end SpawnParticles()

}
