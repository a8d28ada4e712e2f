// Stands in for the game engine's Camera: orthographic, on a fixed 1920x1080 screen; nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
        public RenderTexture targetTexture;

        /// <summary>The first enabled camera, active in the scene, tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Component c in Host.components)
                {
                    if (c is Camera cam && cam.enabled && !cam.dying && cam.gameObject.activeInHierarchy && cam.gameObject.tag == "MainCamera")
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        public int pixelWidth => 1920;
        public int pixelHeight => 1080;
        public float aspect => (float)pixelWidth / pixelHeight;

        /// <summary>Viewport (0..1) to world: position + ((x-.5)*2*size*aspect, (y-.5)*2*size, z).</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(
                p.x + (position.x - 0.5f) * 2f * orthographicSize * aspect,
                p.y + (position.y - 0.5f) * 2f * orthographicSize,
                p.z + position.z);
        }
    }
}
