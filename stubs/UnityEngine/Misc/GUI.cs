// Stand-in for UnityEngine.GUILayout, GUIStyle, GUIStyleState and GUILayoutOption (Unity engine): the immediate
// mode GUI as the game's debug overlay uses it; styles hold their settings and nothing is drawn.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
    }

    public class GUIStyleState
    {
        private Color m_textColor;

        public Color textColor
        {
            get { return m_textColor; }
            set { m_textColor = value; }
        }
    }

    public class GUIStyle
    {
        private GUIStyleState m_normal = new GUIStyleState();
        private int m_fontSize;

        public GUIStyleState normal
        {
            get { return m_normal; }
            set { m_normal = value; }
        }

        public int fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }
    }

    public class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
        }
    }
}
