/*
 * Turns mouse or single-touch input into scene events. Awake keeps one persistent instance and
 * picks a mouse or a touch handler by device type. Update runs that handler every frame. Each
 * handler raycasts from Camera.main and raises Click, DoubleClick, Drag, DragLayer, Release and
 * ReleaseProper with InputData. Between frames the handlers share the pressed object, the press
 * position and time, the last pointer positions and the dragging flag, so a press must come before
 * hold frames for drag deltas to make sense.
 */
using UnityEngine;

/* Wrapper class to deal with platform specific touch input. 
 * Responsible for raycasting and then sending back notifications for select/drag/release events.
 */
public class InputController : MonoBehaviour
{

    /* Singleton */
    private static InputController m_instance = null;

    /* Delegate selecting which input handling system will be used */
    public delegate void InputHandlerType();
    /// <summary>
    /// Set in Awake and called from Update every frame.
    /// </summary>
    private InputHandlerType InputHandler = null;

    public static InputController Instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
        // A second instance destroys its whole GameObject at once and returns before claiming the
        // singleton, so the first one keeps handling input.
        if (m_instance != null && m_instance != this)
        {
            DestroyImmediate(this.gameObject);
            DebugOut.LogWarning("Input Controller already exists!");
            return;
        }

        // Only Handheld uses touch; Desktop and every other device type, such as Console or
        // Unknown, use the mouse handler.
        switch (SystemInfo.deviceType)
        {
            case DeviceType.Desktop: // PC
                InputHandler = PCInputHandler;
                break;

            case DeviceType.Handheld: // iOS, Android, etc
                InputHandler = MobileInputHandler;
                break;

            default: // hopefully PC
                InputHandler = PCInputHandler;
                break;
        }

        // Called on the component, this keeps the controller's GameObject alive across scene
        // loads.
        DontDestroyOnLoad(this);

        m_instance = this;
    }

    /* ------ PUBLIC EVENTS ------ */
    public event InputHandlers.EventHandler Click;
    /// <summary>
    /// A double click first raises Click and then DoubleClick with the same data, so a subscriber
    /// to both gets two calls for one press.
    /// </summary>
    public event InputHandlers.EventHandler DoubleClick;
    public event InputHandlers.EventHandler Drag;
    public event InputHandlers.EventHandler DragLayer;
    public event InputHandlers.EventHandler Release;
    /// <summary>
    /// Release carries the object hit at press time. ReleaseProper carries whatever the ray hits at
    /// release and fires only when it hits something.
    /// </summary>
    public event InputHandlers.EventHandler ReleaseProper;

    /* And the according functions */
    private void OnClick(InputHandlers.InputData d)
    {
        // Each raiser checks for subscribers first, since invoking an event with none would throw.
        if (Click != null)
        {
            Click(this, d);
        }
    }

    private void OnDoubleClick(InputHandlers.InputData d)
    {
        if (DoubleClick != null)
        {
            DoubleClick(this, d);
        }
    }

    private void OnDrag(InputHandlers.InputData d)
    {
        if (Drag != null)
        {
            Drag(this, d);
        }
    }

    private void OnDragLayer(InputHandlers.InputData d)
    {
        if (DragLayer != null)
        {
            DragLayer(this, d);
        }
    }

    private void OnRelease(InputHandlers.InputData d)
    {
        if (Release != null)
        {
            Release(this, d);
        }
    }

    private void OnReleaseProper(InputHandlers.InputData d)
    {
        if (ReleaseProper != null)
        {
            ReleaseProper(this, d);
        }
    }

    /// <summary>
    /// Stored and exposed only through bInputProcessed; this class resets it in Start and does not
    /// read it itself.
    /// </summary>
    private bool m_bInputProcessed = false;

    /// <summary>
    /// True from the first hold frame until release. While it is false, moveDelta3D is zero, so the
    /// first drag frame has no delta from an old point.
    /// </summary>
    private bool m_bDragging = false;
    /// <summary>
    /// Set by a press outside the UI, so that a release over the UI can still raise Release.
    /// </summary>
    private bool m_bPressActive = false;
    /// <summary>
    /// Screen position from the last press or hold frame, the base for moveDelta2D.
    /// </summary>
    private Vector3 m_prevMousePosition2D = Vector3.zero;
    /// <summary>
    /// World hit point from the last hold frame that hit something, the base for moveDelta3D.
    /// </summary>
    private Vector3 m_prevMousePosition3D = Vector3.zero;
    /// <summary>
    /// Time of the last press; another press within 0.5 s counts as a double click.
    /// </summary>
    private float m_currentClickTime = 0.0f;

    /// <summary>
    /// Object hit by the press, reported as selectedObject in drag and release data until the next
    /// press or CancelCurrentInput.
    /// </summary>
    private GameObject m_prevSelectedObject = null;

    /// <summary>
    /// Screen position of the last press, the origin for dragDir, the close-to-click test and the
    /// swept capsule.
    /// </summary>
    private Vector3 m_prevClickPosition = Vector3.zero;

    // Use this for initialization
    void Start()
    {
        m_bInputProcessed = false;

        m_bDragging = false;
    }

    // Update is called once per frame
    void Update()
    {
        InputHandler();
    }

    private void CancelCurrentInput()
    {
        // Called when a press hits nothing and on a right click.
        m_prevSelectedObject = null;

        if (ControllerBattlefield.Instance != null)
        {
            ControllerBattlefield.Instance.CloseAbilitiesInterface();
        }
    }

    /* Repopulates the input data list with mouse specific input events */
    private void PCInputHandler()
    {
        // Without a main camera no ray can be cast, so this frame's input is ignored, releases
        // included.
        if (Camera.main == null)
        {
            return;
        }

        //If the cursor is in the UI, let NGUI handle it, not us.
        if (UICamera.hoveredObject != null)
        {
            // While the pointer is over an NGUI object, dragging stops and no scene events are
            // raised. The only exception is the release of a press that began outside the UI.
            m_bDragging = false;

            if (m_bPressActive && Input.GetMouseButtonUp(0))
            {
                m_bPressActive = false;

                InputHandlers.InputData uiReleaseData = new InputHandlers.InputData();
                uiReleaseData.selectedObject = m_prevSelectedObject;
                uiReleaseData.screenPos = Input.mousePosition;

                this.OnRelease(uiReleaseData);
            }
            return;
        }

        /* Mouse Button Pressed event */
        if (Input.GetMouseButtonDown(0))
        {
            m_bPressActive = true;

            InputHandlers.InputData data = new InputHandlers.InputData();
            data.screenPos = Input.mousePosition;

            RaycastHit hit;
            // The hit object becomes both this event's object and the stored pressed object.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                data.selectedObject = hit.collider.gameObject;
                m_prevSelectedObject = hit.collider.gameObject;
                data.worldPos = hit.point;
            }
            else
            {
                // On a miss, selectedObject stays unset and worldPos gets the fixed value (-100,
                // -100, -100).
                data.worldPos = new Vector3(-100, -100, -100);
                CancelCurrentInput();
            }

            // Example: presses at 10.0 s and 10.4 s give 0.4 <= 0.5, so the second raises Click
            // and then DoubleClick with m_bRecentClick set. Because the time is updated on every
            // press, a third press at 10.8 s also counts.
            if ((Time.time - m_currentClickTime) <= 0.500f) /* Shorter than 500ms is a double click */
            {
                data.m_bRecentClick = true;
                this.OnClick(data);
                this.OnDoubleClick(data);
            }
            else
            {
                this.OnClick(data);
            }

            // Both positions reset to the press point. GetMouseButton is also true on the press
            // frame, so the hold block below runs in the same frame with a zero 2D delta and
            // m_bDragging still false.
            m_prevClickPosition = Input.mousePosition;

            m_prevMousePosition2D = Input.mousePosition;

            m_currentClickTime = Time.time;
        }

        /* Secondary (Right) Button Pressed event */
        if (Input.GetMouseButtonDown(1))
        {
            CancelCurrentInput();
        }

        /* Mouse Button Hold event */
        if (Input.GetMouseButton(0))
        {
            InputHandlers.InputData data = new InputHandlers.InputData();
            data.screenPos = Input.mousePosition;
            data.moveDelta2D = Input.mousePosition - m_prevMousePosition2D;

            if ((Time.time - m_currentClickTime) <= 0.500f) /* Shorter than 500ms is a double click */
            {
                data.m_bRecentClick = true;
            }

            // With resolutionScale 2, the pointer counts as close within 60 pixels of the press
            // point.
            if (Vector3.Distance(Input.mousePosition, m_prevClickPosition) <= (30.0f * Game.Instance.resolutionScale))
            {
                data.m_bCloseToPrevClick = true;
            }

            Vector3 dragVector = Input.mousePosition - m_prevClickPosition;
            float dragLength = dragVector.magnitude;
            dragVector.Normalize();

            // x and y hold the unit direction from the press point, and z holds the distance in
            // pixels. E.g. (100,100) to (130,140) gives (0.6, 0.8, 50). With no movement the
            // result is (0,0,0).
            data.dragDir = new Vector3(dragVector.x, dragVector.y, dragLength);

            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                data.worldPos = hit.point;

                if (m_bDragging)
                {
                    // The world delta is measured only once dragging is under way; the first hold
                    // frame reports zero.
                    data.moveDelta3D = hit.point - m_prevMousePosition3D;
                }
                else
                {
                    data.moveDelta3D = Vector3.zero;
                }

                m_prevMousePosition3D = hit.point;

                // When the pointer moved more than 10 pixels (times resolutionScale) since the
                // last frame, a capsule of radius 0.1 is swept at height 0.5 from the press point
                // to the current point. Each collider it touches raises Drag, on top of the normal
                // event below.
                if (data.moveDelta2D.magnitude > (10.0f * Game.Instance.resolutionScale)) /* Prevention march unit draw... */
                {
                    Vector3 hitPosBegin = Vector3.zero;
                    Vector3 hitPosEnd = Vector3.zero;

                    RaycastHit tmpHit;
                    // If either ray misses, that end of the sweep stays at the world origin.
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(m_prevClickPosition), out tmpHit))
                    {
                        hitPosBegin = tmpHit.point;
                        hitPosBegin.y = 0.5f;
                    }

                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out tmpHit))
                    {
                        hitPosEnd = tmpHit.point;
                        hitPosEnd.y = 0.5f;
                    }

                    RaycastHit[] hits = Physics.CapsuleCastAll(hitPosBegin, new Vector3(hitPosBegin.x, hitPosBegin.y + 0.25f, hitPosBegin.z), 0.100f, (hitPosEnd - hitPosBegin).normalized, (hitPosEnd - hitPosBegin).magnitude);
                    foreach (RaycastHit h in hits)
                    {
                        data.selectedObject = m_prevSelectedObject;
                        data.currentlySelectedObject = h.collider.gameObject;
                        this.OnDrag(data);
                    }
                }

                // A hit on the DragLayer layer raises DragLayer with that object as selectedObject
                // instead of Drag; any other hit raises Drag with both the pressed and the current
                // object.
                if (hit.collider.gameObject.layer == LayerMask.NameToLayer("DragLayer"))
                {
                    data.selectedObject = hit.collider.gameObject;
                    this.OnDragLayer(data);
                }
                else
                {
                    data.selectedObject = m_prevSelectedObject;
                    data.currentlySelectedObject = hit.collider.gameObject;
                    this.OnDrag(data);
                }
            }
            else
            {
                // A miss still raises Drag, with a null current object and no world position.
                data.selectedObject = m_prevSelectedObject;

                data.currentlySelectedObject = null;

                this.OnDrag(data);
            }

            // Updated at the end so that the next frame's moveDelta2D covers one frame only.
            m_prevMousePosition2D = Input.mousePosition;

            m_bDragging = true;
        }

        /* Mouse Button Released event */
        if (Input.GetMouseButtonUp(0))
        {
            // Release always fires with the pressed object, and ReleaseProper follows only if the
            // ray hits something.
            m_bDragging = false;
            m_bPressActive = false;

            InputHandlers.InputData data = new InputHandlers.InputData();
            data.selectedObject = m_prevSelectedObject;
            data.screenPos = Input.mousePosition;

            this.OnRelease(data);

            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                InputHandlers.InputData data2 = new InputHandlers.InputData();

                data2.selectedObject = hit.collider.gameObject;
                this.OnReleaseProper(data2);
            }
        }
    }

    /* Repopulates the input data list with touch specific input events */
    private void MobileInputHandler()
    {
        // The touch path mirrors the mouse path, but it has no UI check and no right-click cancel.
        if (Camera.main == null)
        {
            return;
        }

        // Only exactly one touch is handled. With none or with several, nothing is raised and the
        // dragging state stays as it was.
        if (Input.touchCount == 1)
        {
            Touch t = Input.touches[0];

            if (t.phase == TouchPhase.Began)
            {
                // The touch point gets z = 0 so it can be used like Input.mousePosition.
                Vector3 hitPos = new Vector3(t.position.x, t.position.y, 0.0f);

                InputHandlers.InputData data = new InputHandlers.InputData();
                data.screenPos = hitPos;

                /* Raycast... */
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(hitPos), out hit))
                {
                    data.selectedObject = hit.collider.gameObject;
                    m_prevSelectedObject = hit.collider.gameObject;
                    data.worldPos = hit.point;
                }
                else
                {
                    data.worldPos = new Vector3(-100, -100, -100);
                    // On a miss this only clears the stored object; unlike the mouse path, it does
                    // not close the abilities interface.
                    m_prevSelectedObject = null;
                }

                if ((Time.time - m_currentClickTime) <= 0.500f) /* Shorter than 500ms is a double click */
                {
                    data.m_bRecentClick = true;
                    this.OnClick(data);
                    this.OnDoubleClick(data);
                }
                else
                {
                    this.OnClick(data);
                }

                m_prevClickPosition = hitPos;

                m_prevMousePosition2D = hitPos;

                m_currentClickTime = Time.time;
            }

            // Stationary frames count as well, so a finger held still raises Drag every frame.
            if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
            {
                Vector3 hitPos = new Vector3(t.position.x, t.position.y, 0.0f);

                InputHandlers.InputData data = new InputHandlers.InputData();
                data.screenPos = hitPos;
                data.moveDelta2D = hitPos - m_prevMousePosition2D;

                if ((Time.time - m_currentClickTime) <= 0.500f) /* Shorter than 500ms is a double click */
                {
                    data.m_bRecentClick = true;
                }

                if (Vector3.Distance(hitPos, m_prevClickPosition) <= (30.0f * Game.Instance.resolutionScale))
                {
                    data.m_bCloseToPrevClick = true;
                }

                Vector3 dragVector = hitPos - m_prevClickPosition;
                float dragLength = dragVector.magnitude;
                dragVector.Normalize();

                data.dragDir = new Vector3(dragVector.x, dragVector.y, dragLength);

                /* Raycast... */
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(hitPos), out hit))
                {
                    data.worldPos = hit.point;

                    if (m_bDragging)
                    {
                        data.moveDelta3D = hit.point - m_prevMousePosition3D;
                    }
                    else
                    {
                        data.moveDelta3D = Vector3.zero;
                    }

                    m_prevMousePosition3D = hit.point;

                    if (data.moveDelta2D.magnitude > (10.0f * Game.Instance.resolutionScale)) /* Prevention march unit draw... */
                    {
                        Vector3 hitPosBegin = Vector3.zero;
                        Vector3 hitPosEnd = Vector3.zero;

                        RaycastHit tmpHit;
                        if (Physics.Raycast(Camera.main.ScreenPointToRay(m_prevClickPosition), out tmpHit))
                        {
                            hitPosBegin = tmpHit.point;
                            hitPosBegin.y = 0.5f;
                        }

                        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out tmpHit))
                        {
                            hitPosEnd = tmpHit.point;
                            hitPosEnd.y = 0.5f;
                        }

                        RaycastHit[] hits = Physics.CapsuleCastAll(hitPosBegin, new Vector3(hitPosBegin.x, hitPosBegin.y + 0.25f, hitPosBegin.z), 0.100f, (hitPosEnd - hitPosBegin).normalized, (hitPosEnd - hitPosBegin).magnitude);
                        foreach (RaycastHit h in hits)
                        {
                            data.selectedObject = m_prevSelectedObject;
                            data.currentlySelectedObject = h.collider.gameObject;
                            this.OnDrag(data);
                        }
                    }

                    if (hit.collider.gameObject.layer == LayerMask.NameToLayer("DragLayer"))
                    {
                        data.selectedObject = hit.collider.gameObject;
                        this.OnDragLayer(data);
                    }
                    else
                    {
                        data.selectedObject = m_prevSelectedObject;
                        data.currentlySelectedObject = hit.collider.gameObject;
                        this.OnDrag(data);
                    }
                }
                else
                {
                    data.selectedObject = m_prevSelectedObject;

                    data.currentlySelectedObject = null;

                    this.OnDrag(data);
                }

                m_prevMousePosition2D = hitPos;

                m_bDragging = true;
            }

            // A cancelled touch is handled like a lift. Dragging ends and Release fires with the
            // touched-down object, with no screenPos set.
            if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
            {
                m_bDragging = false;

                InputHandlers.InputData releaseData = new InputHandlers.InputData();
                releaseData.selectedObject = m_prevSelectedObject;
                this.OnRelease(releaseData);

                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
                {
                    InputHandlers.InputData data2 = new InputHandlers.InputData();
                    data2.selectedObject = hit.collider.gameObject;

                    this.OnReleaseProper(data2);
                }
            }
        }
    }

    /// <summary>
    /// Plain get and set access to m_bInputProcessed; apart from Start, only callers of this
    /// property change it.
    /// </summary>
    public bool bInputProcessed
    {
        get
        {
            return m_bInputProcessed;
        }

        set
        {
            m_bInputProcessed = value;
        }
    }

}
