// Stand-in for UnityEngine.LayerMask (Unity engine): a bit mask of layers, and the layer names
// (Unity's built-in layers plus the game's own).
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] s_layerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "DragLayer",
        };

        private int m_mask;

        public int value { get { return m_mask; } set { m_mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_mask = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < s_layerNames.Length; i++)
            {
                if (s_layerNames[i].Length > 0 && s_layerNames[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
