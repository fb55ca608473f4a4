// Stand-in for SpringPosition (NGUI 2.x): springs its object's local position to `target` over game time,
// then stops and sends callWhenFinished to eventReceiver.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public GameObject eventReceiver;
    public string callWhenFinished;

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPosition sp = go.GetComponent<SpringPosition>();
        if (sp == null)
            sp = go.AddComponent<SpringPosition>();
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }

    private void Update()
    {
        Vector3 pos = Vector3.Lerp(transform.localPosition, target, Mathf.Clamp01(strength * Time.deltaTime));
        if ((target - pos).sqrMagnitude < 0.0001f)
        {
            transform.localPosition = target;
            enabled = false;
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
            return;
        }
        transform.localPosition = pos;
    }
}
