// Stand-in for UnityEngine.Camera (Unity engine): one plain top-down projection, the same both ways. Screen x,y
// map to world x,z around the camera's position at a fixed scale (the screen's centre over the camera); screen
// z is the depth below a plane high above the field, from which every ray goes straight down.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private const float PixelsPerUnit = 16f;
        private const float RayHeight = 1000f;

        private float m_depth;
        private float m_fieldOfView = 60f;

        private static Camera s_main;

        // The first enabled camera tagged MainCamera, kept while it stays so.
        public static Camera main
        {
            get
            {
                if (s_main && s_main.enabled && s_main.gameObject.activeInHierarchy && s_main.CompareTag("MainCamera"))
                    return s_main;
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    Camera camera = (Camera)o;
                    if (camera.enabled && camera.CompareTag("MainCamera"))
                    {
                        s_main = camera;
                        return camera;
                    }
                }
                return null;
            }
        }

        public float depth
        {
            get { return m_depth; }
            set { m_depth = value; }
        }

        public float fieldOfView
        {
            get { return m_fieldOfView; }
            set { m_fieldOfView = value; }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 centre = transform.position;
            return new Vector3(Screen.width * 0.5f + (position.x - centre.x) * PixelsPerUnit,
                Screen.height * 0.5f + (position.z - centre.z) * PixelsPerUnit,
                RayHeight - position.y);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 centre = transform.position;
            return new Vector3(centre.x + (position.x - Screen.width * 0.5f) / PixelsPerUnit,
                RayHeight - position.z,
                centre.z + (position.y - Screen.height * 0.5f) / PixelsPerUnit);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), new Vector3(0f, -1f, 0f));
        }
    }
}
