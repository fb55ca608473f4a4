// Stand-in for UICheckbox (NGUI 2.x): a checkbox or radio button. A click toggles it; a change of state
// unchecks the other boxes under the same radio root and sends functionName(bool) to eventReceiver; its start
// sets its initial state that way.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
    public bool startsChecked = true;
    // A property, not NGUI's field, so that a box left without a radio root keeps null (no radio group)
    // rather than the engine stand-in's placeholder for a missing reference.
    public Transform radioButtonRoot { get; set; }
    public bool optionCanBeNone;
    public GameObject eventReceiver;
    public string functionName = "OnActivate";

    private bool m_checked = true;
    private bool m_started;

    public bool isChecked
    {
        get { return m_checked; }
        set
        {
            if (radioButtonRoot == null || value || optionCanBeNone || !m_started)
                Set(value);
        }
    }

    private void Start()
    {
        if (!m_started)
        {
            m_checked = !startsChecked;
            m_started = true;
            Set(startsChecked);
        }
    }

    private void OnClick()
    {
        if (enabled)
            isChecked = !isChecked;
    }

    private void Set(bool state)
    {
        if (!m_started)
        {
            m_checked = state;
            startsChecked = state;
            return;
        }
        if (m_checked == state)
            return;
        if (radioButtonRoot != null && state)
        {
            foreach (UICheckbox other in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
            {
                if (other != this && other.radioButtonRoot == radioButtonRoot)
                    other.Set(false);
            }
        }
        m_checked = state;
        if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
            eventReceiver.SendMessage(functionName, m_checked, SendMessageOptions.DontRequireReceiver);
    }
}
