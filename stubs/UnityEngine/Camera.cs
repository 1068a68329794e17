// Plain stand-in for the Unity engine's Camera: its settings are held, nothing is drawn.

namespace UnityEngine
{
    /// <summary>
    /// A view of the scene: settings held and read back, and plain perspective math.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>
        /// The viewport in screen fractions.
        /// </summary>
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        /// <summary>
        /// The first enabled camera on an active object tagged "MainCamera", or null.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The 3.x name of main.
        /// </summary>
        public static Camera mainCamera
        {
            get { return main; }
        }

        /// <summary>
        /// Pixel position of a world point (origin at the bottom left); z is the distance in front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float width = rect.width * Screen.width;
            float height = rect.height * Screen.height;
            float f = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = local.x * f * height / width / local.z;
            float y = local.y * f / local.z;
            return new Vector3(rect.x * Screen.width + (x + 1f) * 0.5f * width,
                rect.y * Screen.height + (y + 1f) * 0.5f * height, local.z);
        }
    }
}
