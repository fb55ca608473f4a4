/*
 * Builds an audio event from an XML node and converts its decibel volume into a linear gain. It
 * adds one parameter component to this object for each parameter element, and one child object
 * with a layer component for each layer element. Play, Stop and IsPlaying fan out to every child
 * layer, and parameter lookups search this object and its children.
 */
using System;
using System.Globalization;
using System.Xml;
using UnityEngine;

public class FMODEvent : MonoBehaviour{
    public string Name { get; private set; }
    public float Volume { get; private set; }

    public void Initialise(XmlNode node)
    {
        // Stops any layers already under this object; they are not removed, and the new layers are
        // added beside them.
        Stop();

        Name = node.SelectSingleNode("name").InnerText;

        float val = float.Parse(node.SelectSingleNode("volume_db").InnerText, CultureInfo.InvariantCulture);

        // Decibels become amplitude as 10^(dB/20), so -6 dB gives about 0.5 and 0 dB gives 1; -60
        // dB or quieter is treated as silence.
        if (val <= -60)
        {
            Volume = 0;
        }
        else
        {
            Volume = Mathf.Pow(10, (val / 20.0f));
        }

        XmlNodeList paramNodes = node.SelectNodes("parameter");
        
        foreach (XmlNode paramNode in paramNodes)
        {
            var param = gameObject.AddComponent<FMODEventParameter>();
            param.Initialise(paramNode);
        }

        XmlNodeList layerNodes = node.SelectNodes("layer");

        foreach (XmlNode layerNode in layerNodes)
        {
            var layerObj = new GameObject();
            layerObj.transform.parent = gameObject.transform;

            var layer = layerObj.AddComponent<FMODEventLayer>();
            layer.Initialise(layerNode);

            layerObj.name = layer.Name;
        }
    }

    public FMODEventParameter GetParameter(string name)
    {
        var components = GetComponentsInChildren<FMODEventParameter>();
        foreach (var component in components)
        {
            // Upper-casing both names makes the match case-insensitive; a miss logs an error and
            // returns null, so callers must check the result.
            if (component.Name.ToUpper() == name.ToUpper())
            {
                return component;
            }
        }

        DebugOut.LogError(string.Format("FMOD Event {0} does not have parameter {1}", Name, name));
        return null;
    }

    void UpdateParameterInternal(FMODEventParameter parameter)
    {
        var layers = GetComponentsInChildren<FMODEventLayer>();

        foreach (var layer in layers)
        {
            // Each layer receives the changed parameter together with every parameter component on
            // this object, not just the one that changed.
            layer.UpdateParameter(parameter, GetComponents<FMODEventParameter>());
        }
    }

    public bool IsPlaying()
    {
        var layers = GetComponentsInChildren<FMODEventLayer>();

        foreach (var layer in layers)
        {
            if (layer.isPlaying)
            {
                return true;
            }
        }

        return false;
    }

    public void Play()
    {
        var layers = GetComponentsInChildren<FMODEventLayer>();

        foreach (var layer in layers)
        {
            layer.Play();
        }
    }

    public void Stop()
    {
        var layers = GetComponentsInChildren<FMODEventLayer>();

        foreach (var layer in layers)
        {
            layer.Stop();
        }
    }
}
