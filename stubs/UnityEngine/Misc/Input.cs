// Stand-in for UnityEngine.Input, Touch and TouchPhase (Unity engine): the mouse as Player's commands set it
// (SetMouse, this stand-in's own addition), with the Down/Up flags true only for the frame of the change
// (NextFrame, called by the frame loop at the end of each frame, clears them). No touches on this desktop.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        private Vector2 m_position;
        private TouchPhase m_phase;

        internal Touch(Vector2 position, TouchPhase phase)
        {
            m_position = position;
            m_phase = phase;
        }

        public Vector2 position { get { return m_position; } }
        public TouchPhase phase { get { return m_phase; } }
    }

    public static class Input
    {
        private static readonly Touch[] s_noTouches = new Touch[0];
        private static Vector3 s_mousePosition;
        private static bool s_button;
        private static bool s_buttonDown;
        private static bool s_buttonUp;

        public static Vector3 mousePosition
        {
            get { return s_mousePosition; }
        }

        public static int touchCount
        {
            get { return 0; }
        }

        public static Touch[] touches
        {
            get { return s_noTouches; }
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && s_button;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_buttonDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && s_buttonUp;
        }

        // Player: moves the mouse to a screen position and holds or releases the left button.
        public static void SetMouse(Vector3 position, bool down)
        {
            s_mousePosition = position;
            if (down && !s_button)
            {
                s_buttonDown = true;
            }
            else if (!down && s_button)
            {
                s_buttonUp = true;
            }
            s_button = down;
        }

        // Frame loop: ends the frame in which a press or release happened.
        public static void NextFrame()
        {
            s_buttonDown = false;
            s_buttonUp = false;
        }
    }
}
