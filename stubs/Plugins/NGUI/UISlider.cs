// Stand-in for UISlider (NGUI 2.x): a bar holding a value from 0 to 1.
using UnityEngine;

public class UISlider : MonoBehaviour
{
    private float m_value = 1f;

    public float sliderValue
    {
        get { return m_value; }
        set { m_value = Mathf.Clamp01(value); }
    }
}
