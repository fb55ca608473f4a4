/*
 * Holds one point of an envelope read from XML and computes a value on the segment that runs from
 * the previous point to this one. Initialise parses X, Y and a curve type code and stores a
 * delegate, and GetValue forwards the input and the previous point to it. Each curve first turns
 * the input into a 0..1 fraction of the segment.
 */
using System;
using System.Globalization;
using System.Xml;
using UnityEngine;

public class FMODEnvelopePoint : MonoBehaviour
{
    public float X { get; private set; }
    public float Y { get; private set; }

    private FMODEnvelopePoint.CalcValueDelegate CalcValue;

    public void Initialise(XmlNode node)
    {
        string point = node.InnerText;

        // Field 0 is X, field 1 is Y and field 3 is the curve type; field 2 is never read, and
        // text with fewer than four fields throws IndexOutOfRangeException.
        string[] lines = point.Split(',');
        
        X = float.Parse(lines[0].Replace(",", string.Empty), CultureInfo.InvariantCulture);
        Y = float.Parse(lines[1].Replace(",", string.Empty), CultureInfo.InvariantCulture);
        Int32 type = Int32.Parse(lines[3].Replace(",", string.Empty));

        switch (type)
        {
            case 1:
                CalcValue = Bezier;
                break;
            case 2:
                CalcValue = Linear;
                break;
            case 4:
                CalcValue = Pow2Standard;
                break;
            case 8:
                CalcValue = FlatMiddle;
                break;
            default:
                CalcValue = Linear;
                break;
        }

        CalcValue = Linear;
    }

    private delegate float CalcValueDelegate(float fadeprogress, FMODEnvelopePoint previous);

    public float GetValue(float value, FMODEnvelopePoint previous)
    {
        return CalcValue(value, previous);
    }

    private float Linear(float value, FMODEnvelopePoint previous)
    {
        // For example, previous (0,0), this point (2,10) and value 1 give cV 0.5 and a result of
        // 5; previous.X must differ from X or the division gives infinity or NaN.
        float cV = (value - previous.X) / (X - previous.X);

        float resultVol = previous.Y + cV * (Y - previous.Y);

        return resultVol;
    }

    private float Bezier(float value, FMODEnvelopePoint previous)
    {
        DebugOut.LogError("Event envelope uses unsupported Bezier curve!");
        return 0;
    }

    private float Pow2Standard(float value, FMODEnvelopePoint previous)
    {
        float cV = (value - previous.X) / (X - previous.X);
        
        float min;
        float range;

        if (Y > previous.Y)
        {
            min     = previous.Y;
            range   = Y - previous.Y;
        }
        else
        {
            min = Y;
            range = previous.Y - Y;
            cV = 1 - cV;
        }

        const float MAX = 1024.0f;

        // logBase is log2(1025), about 10.001, so 2^(logBase*cV) - 1 runs from 0 to 1024 and
        // dividing by MAX maps it onto 0..range; at cV 0.5 it gives only about 31/1024, so the
        // curve climbs late.
        float logBase = Mathf.Log(1.0f + MAX) / Mathf.Log(2.0f);
        float offset = -1;

        float value2 = min + (Mathf.Pow(2, logBase * cV) + offset) * range / MAX;

        return value2;
    }

    private float FlatMiddle(float value, FMODEnvelopePoint previous)
    {
        float cV = (value - previous.X) / (X - previous.X);

        float min;
        float range;
        
        if (Y > previous.Y)
        {
            min = previous.Y;
            range = Y - previous.Y;            
            cV = 1 - cV;
        }
        else
        {
            min = Y;
            range = previous.Y - Y;
        }

        float xInputRange   = cV - 0.5f;
        // The cubic gives 1 at cV 0, 0.5 at cV 0.5 and 0 at cV 1, flattening through the middle;
        // flipping cV on a rising segment keeps cV 0 at previous.Y.
        float value2        = min + range * (0.5f - 4 * (xInputRange * xInputRange * xInputRange));

        return value2;
    }
}
