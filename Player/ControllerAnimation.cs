// What the buildings' and the units' animator controllers (AnimatorController assets, art that isn't here) share:
// states one clip long each, and a table of transitions, played on the object's Animator.
using UnityEngine;

public abstract class ControllerAnimation : MonoBehaviour
{
    protected const float ClipLength = 1f;

    protected Animator m_animator;
    protected string m_state;
    protected float m_time;
    private float m_step;

    // From, to, and the parameter that must be set ("!" before it: cleared; null: at the end of the from state's
    // clip). A state's transitions are tried in order.
    protected abstract string[][] Transitions { get; }

    protected void Begin(string state)
    {
        m_animator = GetComponent<Animator>();
        Enter(state);
    }

    // Plays the current state on by the step of clip time.
    protected void Advance(float step)
    {
        m_step = step;
        m_time += step;
        m_animator.Play(m_state, 0, m_time / ClipLength);
    }

    // Takes the current state's first transition whose condition holds, as time passes: none while the game is paused
    // (time scale 0), as Unity's animator plays nothing then.
    protected void Transit()
    {
        if (m_step <= 0f)
            return;
        foreach (string[] t in Transitions)
        {
            if (t[0] == m_state && (t[2] == null ? m_time >= ClipLength : m_animator.GetBool(t[2].TrimStart('!')) != t[2].StartsWith("!")))
            {
                Enter(t[1]);
                return;
            }
        }
    }

    protected void Enter(string state)
    {
        m_state = state;
        m_time = 0f;
        m_animator.Play(state, 0, 0f);
    }
}
