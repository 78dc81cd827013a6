// Part of the stand-in of the Unity engine: Camera (an orthographic view of the screen, size 5, centred on the camera).
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        const float k_OrthographicSize = 5f;

        // The first active and enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.AllSceneObjects())
                {
                    if (!go.activeInHierarchy || !go.CompareTag("MainCamera"))
                        continue;
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled)
                        return cam;
                }
                return null;
            }
        }

        static float UnitsPerPixel { get { return k_OrthographicSize * 2f / Screen.height; } }

        /// <summary>
        /// The camera's rotation, size and viewport are ignored here, so every view looks along
        /// world +z with a half-height of 5 units. Unity uses the camera's own settings.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width * 0.5f) * UnitsPerPixel,
                               c.y + (position.y - Screen.height * 0.5f) * UnitsPerPixel,
                               c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) / UnitsPerPixel + Screen.width * 0.5f,
                               (position.y - c.y) / UnitsPerPixel + Screen.height * 0.5f,
                               position.z - c.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = WorldToScreenPoint(position);
            return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
        }

        // Straight into the screen from the point under the pixel.
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), Vector3.forward);
        }
    }
}
