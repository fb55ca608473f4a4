// Stand-in for HUDText (Tasharen's HUD Text for NGUI): floating texts over an object. Each entry is a child
// UILabel that lives for its stay plus the time it takes to fade out, then is dropped. A number shows with
// its sign ("+5", "-3"); a zero number shows nothing.
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
    private const float FadeTime = 3f;

    private class Entry
    {
        public UILabel label;
        public float time;
        public float stay;
    }

    private List<Entry> m_entries = new List<Entry>();

    public void Add(object obj, Color c, float stayDuration)
    {
        if (obj == null)
            return;
        string text;
        if (obj is float || obj is double || obj is int || obj is long || obj is short || obj is decimal)
        {
            float value = System.Convert.ToSingle(obj);
            if (value == 0f)
                return;
            text = (value < 0f ? "-" : "+") + Mathf.RoundToInt(Mathf.Abs(value));
        }
        else
        {
            text = obj.ToString();
        }
        GameObject go = new GameObject("HUDText");
        go.layer = gameObject.layer;
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        UILabel label = go.AddComponent<UILabel>();
        label.text = text;
        label.color = c;
        m_entries.Add(new Entry { label = label, time = Time.realtimeSinceStartup, stay = stayDuration });
    }

    private void Update()
    {
        float now = Time.realtimeSinceStartup;
        for (int i = m_entries.Count - 1; i >= 0; i--)
        {
            Entry e = m_entries[i];
            if (now - e.time >= e.stay + FadeTime)
            {
                if (e.label != null)
                    NGUITools.Destroy(e.label.gameObject);
                m_entries.RemoveAt(i);
            }
        }
    }
}
