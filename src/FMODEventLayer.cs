using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/* A layer of an FMODEvent, read from the event's <layer> node: its volume follows the envelope
 * of points drawn against its controlling parameter. Nothing is heard; the state is kept.
 */
public class FMODEventLayer : MonoBehaviour
{
    public string Name { get; private set; }
    public float Volume { get; private set; }
    public bool isPlaying { get; private set; }

    private string m_parameterName = string.Empty;
    private List<FMODEnvelopePoint> m_envelope = new List<FMODEnvelopePoint>();

    public void Initialise(XmlNode node)
    {
        Name = node.SelectSingleNode("name").InnerText;
        Volume = 1.0f;
        isPlaying = false;

        XmlNode paramNode = node.SelectSingleNode("parameter");
        m_parameterName = (paramNode != null) ? paramNode.InnerText : string.Empty;

        // Cleared so Initialise can run again without keeping old points.
        m_envelope.Clear();
        XmlNode envelopeNode = node.SelectSingleNode("envelope");
        if (envelopeNode != null)
        {
            foreach (XmlNode pointNode in envelopeNode.SelectNodes("point"))
            {
                var point = gameObject.AddComponent<FMODEnvelopePoint>();
                point.Initialise(pointNode);
                m_envelope.Add(point);
            }
        }
    }

    // parameter: the one that changed; parameters: all of the event's (a layer naming none follows the first, the primary one)
    public void UpdateParameter(FMODEventParameter parameter, FMODEventParameter[] parameters)
    {
        string controlName = m_parameterName;
        if (string.IsNullOrEmpty(controlName) && parameters.Length > 0)
        {
            controlName = parameters[0].Name;
        }

        // Case-insensitive, matching FMODEvent.GetParameter.
        if (parameter.Name.ToUpper() != controlName.ToUpper())
        {
            return;
        }

        Volume = EnvelopeValue(parameter.Value);
    }

    /// <summary>
    /// Points must be in ascending X. Outside the range the value is clamped to the first or last
    /// Y, e.g. points (0, 0) and (10, 1) give 1 for x = 15.
    /// </summary>
    private float EnvelopeValue(float x)
    {
        if (m_envelope.Count == 0)
        {
            // A layer without an envelope plays at full volume.
            return 1.0f;
        }

        if (x <= m_envelope[0].X)
        {
            return m_envelope[0].Y;
        }

        for (int i = 1; i < m_envelope.Count; ++i)
        {
            if (x <= m_envelope[i].X)
            {
                return m_envelope[i].GetValue(x, m_envelope[i - 1]);
            }
        }

        return m_envelope[m_envelope.Count - 1].Y;
    }

    public void Play()
    {
        isPlaying = true;
    }

    public void Stop()
    {
        isPlaying = false;
    }
}
