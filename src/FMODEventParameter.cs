using System;
using System.Xml;
using UnityEngine;

/* A parameter of an FMODEvent, read from the event's <parameter> node. Setting its value
 * tells the event, which passes it to its layers.
 */
public class FMODEventParameter : MonoBehaviour
{
    public string Name { get; private set; }

    private float m_value = 0.0f;

    public float Value
    {
        get { return m_value; }
        set
        {
            m_value = value;
            // DontRequireReceiver lets a parameter work on an object that has no FMODEvent.
            SendMessage("UpdateParameterInternal", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void Initialise(XmlNode node)
    {
        Name = node.SelectSingleNode("name").InnerText;
        // Set directly so no update is sent before the layers exist.
        m_value = 0.0f;
    }
}
