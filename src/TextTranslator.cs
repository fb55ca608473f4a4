using System;
using UnityEngine;

/// <summary>
/// Start expects a UILabel here, and this attribute makes Unity add one with the component.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class TextTranslator : MonoBehaviour
{
    //The key that can be labeled in Localization panel. For example loadScreenText_to modify the content of that label directly from Unity
    public string labelText;

	private UILabel m_label; // cached component reference

    // Use this for initialization
    void Start()
    {
		// The text is set once at Start. Later changes to labelText are not picked up, because
		// Update is empty.
		m_label = this.GetComponent<UILabel>();
        SyncText();
    }

    void SyncText()
    {
		if(m_label != null)
		{
			string localonText = StringDB.Get(labelText);

			if(m_label != null) 
            {
				// Only assigns when the translated text differs from the label's current text.
				if(m_label.text == null || !m_label.text.Equals(localonText)) 
                {
					m_label.text = localonText;
				}
			}
		}		
    }

    // Update is called once per frame
    void Update()
    {
    }
}
