// Stand-in for Unity's Camera, CameraClearFlags and RectTransformUtility: working replacement (projections computed from the transform and Screen; nothing rendered), written for this headless build.
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Depth = 3 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, orthographicSize = 5f, nearClipPlane = 0.3f;
        public bool orthographic;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get { foreach (var c in FindObjectsOfType<Camera>()) if (c.CompareTag("MainCamera")) return c; return null; }
        }

        float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }
        // Half height of the view at view depth z.
        float HalfHeight(float z) { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z; }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(v.z), w = h * aspect;
            return new Vector3((v.x / w + 1f) * 0.5f, (v.y / h + 1f) * 0.5f, v.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z), w = h * aspect;
            var v = new Vector3((position.x / Screen.width * 2f - 1f) * w, (position.y / Screen.height * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * v;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, orthographic ? transform.forward : near - transform.position);
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            Vector3 s = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(s.x, s.y);
        }

        // The screen point on the rectangle's plane, in its local space.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Ray ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            float enter;
            if (!plane.Raycast(ray, out enter)) return false;
            Vector3 p = rect.InverseTransformPoint(ray.GetPoint(enter));
            localPoint = new Vector2(p.x, p.y);
            return true;
        }
    }
}
