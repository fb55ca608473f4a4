// Stand-in for iTween (Bob Berkebile's tweening plug-in): MoveFrom, MoveAdd and ShakePosition, run on the
// object's transform over game time by an iTween component added for each tween, which removes itself when
// done. Honours time, delay, easetype (linear, easeOutExpo, easeInOutExpo; iTween's default is easeOutExpo)
// and ignoretimescale.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private enum TweenType
    {
        Move,
        Shake
    }

    private TweenType m_type;
    private Vector3 m_amount;           // world-space move, or shake extent
    private float m_time = 1.0f;
    private float m_delay = 0.0f;
    private string m_easeType = "easeoutexpo";
    private bool m_ignoreTimeScale = false;
    private float m_elapsed = 0.0f;
    private float m_lastEased = 0.0f;
    private float m_lastRealTime = -1.0f;
    private Vector3 m_shakeOffset;
    private System.Random m_random = new System.Random(0);

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        // An odd trailing argument is dropped here without a message; iTween logs an error and
        // returns null when the count is odd.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveFrom(GameObject target, Hashtable args)
    {
        args = Clean(args);
        Vector3 to = target.transform.position;
        Vector3 from = to;
        // Only x, y and z are read here; iTween's position and islocal keys and callbacks such as
        // oncomplete are ignored.
        if (args.Contains("x")) from.x = ToFloat(args["x"]);
        if (args.Contains("y")) from.y = ToFloat(args["y"]);
        if (args.Contains("z")) from.z = ToFloat(args["z"]);
        target.transform.position = from;
        Launch(target, TweenType.Move, to - from, args);
    }

    public static void MoveAdd(GameObject target, Vector3 amount, float time)
    {
        Hashtable args = new Hashtable();
        args["time"] = time;
        Launch(target, TweenType.Move, target.transform.rotation * amount, args);
    }

    public static void ShakePosition(GameObject target, Hashtable args)
    {
        args = Clean(args);
        // Only amount is read; iTween also accepts x, y and z here, and a missing amount throws in
        // this stub.
        Launch(target, TweenType.Shake, (Vector3)args["amount"], args);
    }

    private static Hashtable Clean(Hashtable args)
    {
        Hashtable clean = new Hashtable();
        foreach (DictionaryEntry entry in args)
        {
            clean[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
        }
        return clean;
    }

    private static float ToFloat(object value)
    {
        return Convert.ToSingle(value);
    }

    private static void Launch(GameObject target, TweenType type, Vector3 amount, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.m_type = type;
        tween.m_amount = amount;
        if (args.Contains("time")) tween.m_time = ToFloat(args["time"]);
        if (args.Contains("delay")) tween.m_delay = ToFloat(args["delay"]);
        if (args.Contains("easetype")) tween.m_easeType = args["easetype"].ToString().ToLowerInvariant();
        if (args.Contains("ignoretimescale")) tween.m_ignoreTimeScale = (bool)args["ignoretimescale"];
    }

    private void Update()
    {
        float dt = Time.deltaTime;
        if (m_ignoreTimeScale)
        {
            float now = Time.realtimeSinceStartup;
            dt = (m_lastRealTime < 0.0f) ? 0.0f : now - m_lastRealTime;
            m_lastRealTime = now;
        }

        if (m_delay > 0.0f)
        {
            m_delay -= dt;
            return;
        }

        m_elapsed += dt;
        float t = (m_time <= 0.0f) ? 1.0f : Mathf.Clamp01(m_elapsed / m_time);

        if (m_type == TweenType.Move)
        {
            float eased = (t >= 1.0f) ? 1.0f : Ease(t);
            transform.position = transform.position + m_amount * (eased - m_lastEased);
            m_lastEased = eased;
        }
        else
        {
            Vector3 offset = Vector3.zero;
            if (t < 1.0f)
            {
                float scale = 1.0f - t;
                offset = new Vector3(m_amount.x * Random01() * scale, m_amount.y * Random01() * scale, m_amount.z * Random01() * scale);
            }
            transform.position = transform.position - m_shakeOffset + offset;
            m_shakeOffset = offset;
        }

        if (t >= 1.0f)
        {
            Destroy(this);
        }
    }

    private float Random01()
    {
        return (float)(m_random.NextDouble() * 2.0 - 1.0);
    }

    private float Ease(float t)
    {
        switch (m_easeType)
        {
            case "linear":
                return t;
            case "easeinoutexpo":
                t *= 2.0f;
                if (t < 1.0f)
                {
                    return 0.5f * Mathf.Pow(2.0f, 10.0f * (t - 1.0f));
                }
                return 0.5f * (2.0f - Mathf.Pow(2.0f, -10.0f * (t - 1.0f)));
            default:
                // Any ease type other than these three falls back to easeOutExpo here; iTween
                // defines many more.
                return 1.0f - Mathf.Pow(2.0f, -10.0f * t);
        }
    }
}
