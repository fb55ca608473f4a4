/*
 * Lets objects receive the pointer events InputController raises. Constructing a listener
 * subscribes its five virtual handlers to the controller's events, and Detach removes them again.
 * Subclasses override only the handlers they need; the others do nothing. The controller that
 * exists at construction is the one kept, so a listener made while no controller exists never
 * subscribes, even after one appears.
 */
namespace InputHandlers
{
    /* Base of every object that wants the touches InputController raycasts.
     * Subscribes to InputController's events on creation; override the handlers wanted, Detach() when done.
     */
    public class InputListener
    {
        private InputController m_controller = null;

        public InputListener()
        {
            m_controller = InputController.Instance;

            if (m_controller == null)
            {
                DebugOut.LogWarning("InputListener created before the InputController exists: it will hear nothing.");
                return;
            }

            m_controller.Click += ClickHandler;
            m_controller.Drag += DragHandler;
            m_controller.DragLayer += DragLayerHandler;
            m_controller.Release += ReleaseHandler;
            m_controller.ReleaseProper += ReleaseProperHandler;
        }

        /// <summary>
        /// Call this before dropping a listener: the controller's events hold its handlers, so an
        /// attached listener keeps receiving events and stays reachable. Clearing m_controller
        /// makes a second call do nothing.
        /// </summary>
        public void Detach()
        {
            if (m_controller == null)
            {
                return;
            }

            m_controller.Click -= ClickHandler;
            m_controller.Drag -= DragHandler;
            m_controller.DragLayer -= DragLayerHandler;
            m_controller.Release -= ReleaseHandler;
            m_controller.ReleaseProper -= ReleaseProperHandler;

            m_controller = null;
        }

        #region Handlers

        public virtual void ClickHandler(object sender, InputData data)
        {
        }

        public virtual void DragHandler(object sender, InputData data)
        {
        }

        public virtual void DragLayerHandler(object sender, InputData data)
        {
        }

        public virtual void ReleaseHandler(object sender, InputData data)
        {
        }

        public virtual void ReleaseProperHandler(object sender, InputData data)
        {
        }

        #endregion
    }
}
