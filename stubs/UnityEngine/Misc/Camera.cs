// Stands in for Unity's engine: Camera (plain orthographic mapping) and Canvas.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                Camera any = null;
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (!camera.isActiveAndEnabled)
                    {
                        continue;
                    }
                    if (camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                    // Unlike Unity, which gives null when no enabled camera is tagged MainCamera,
                    // this falls back to the first active camera.
                    any = any ?? camera;
                }
                return any;
            }
        }

        private float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            return new Vector3(d.x / (2f * orthographicSize * aspect) + 0.5f, d.y / (2f * orthographicSize) + 0.5f, d.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float vx = Screen.width > 0 ? position.x / Screen.width - 0.5f : 0f;
            float vy = Screen.height > 0 ? position.y / Screen.height - 0.5f : 0f;
            return new Vector3(c.x + vx * 2f * orthographicSize * aspect, c.y + vy * 2f * orthographicSize, c.z + position.z);
        }
    }

    public class Canvas : Behaviour
    {
    }
}
