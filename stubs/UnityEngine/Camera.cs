// Stand-in for UnityEngine's Camera (orthographic), Screen, Input (set by the host), KeyCode and SleepTimeout.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        /// <summary>
        /// Only orthographic projection is computed and the orthographic flag is ignored, whereas
        /// Unity projects with perspective for a non-orthographic camera.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = orthographicSize;
            var offset = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
            return transform.position + transform.rotation * offset;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1242 by 2208 here, whereas Unity reports the actual window or
        /// device size.
        /// </summary>
        public static int width => 1242;
        public static int height => 2208;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        static bool mouseUp;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        public static void SetMouse(Vector3 position, bool up = false)
        {
            mousePosition = position;
            if (up) mouseUp = true;
        }

        public static void SetKeyDown(KeyCode key) { keysDown.Add(key); }

        internal static void EndFrame()
        {
            mouseUp = false;
            keysDown.Clear();
        }
    }
}
