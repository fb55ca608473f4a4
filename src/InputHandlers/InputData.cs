using UnityEngine;

namespace InputHandlers
{
    /* What InputController knows about one touch / mouse event, handed to every listener */
    public class InputData
    {
        public Vector3 screenPos = Vector3.zero;
        /// <summary>
        /// Left at zero on Release data. A press that hits nothing sets it to (-100, -100, -100).
        /// </summary>
        public Vector3 worldPos = Vector3.zero;

        public Vector3 moveDelta2D = Vector3.zero;         // screen movement since the last frame
        public Vector3 moveDelta3D = Vector3.zero;         // world movement since the last frame
        /// <summary>
        /// On the press frame, and whenever the pointer is back on the press point, this is all
        /// zero.
        /// </summary>
        public Vector3 dragDir = Vector3.zero;             // x, y: direction from the press point, z: length of the drag

        public GameObject selectedObject = null;           // the object pressed on
        public GameObject currentlySelectedObject = null;  // the object under the pointer now

        public bool m_bRecentClick = false;                // pressed again within the double click time
        public bool m_bCloseToPrevClick = false;           // pointer still close to where it was pressed
    }
}
