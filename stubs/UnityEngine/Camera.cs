// Stand-in for the Unity engine: the camera, its rays and the box colliders they hit.
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        SolidColor
    }

    public class Camera : Component
    {
        // A 540 × 960 px screen under an orthographic size of 5: 96 px a unit.
        private const float screenWidth = 540f, screenHeight = 960f, orthographicSize = 5f;

        public bool orthographic;
        public CameraClearFlags clearFlags;
        public Color backgroundColor;

        public static Camera main => GameObject.scene.Select(go => go.GetComponent<Camera>()).FirstOrDefault(camera => camera != null);

        // The screen's centre is at the camera's x and y; the ray looks along z.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            var unit = screenHeight / 2f / orthographicSize;
            var p = transform.position;
            return new Ray(new Vector3(p.x + (pos.x - screenWidth / 2f) / unit, p.y + (pos.y - screenHeight / 2f) / unit, p.z), new Vector3(0, 0, 1));
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }

        public Vector3 GetPoint(float distance)
        {
            return new Vector3(origin.x + direction.x * distance, origin.y + direction.y * distance, origin.z + direction.z * distance);
        }
    }

    public struct RaycastHit
    {
        public BoxCollider collider;
    }

    public static class Physics
    {
        // The nearest collider whose box, its sprite's size times the object's scale, holds the ray's x and y.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            foreach (var collider in GameObject.scene.Select(go => go.GetComponent<BoxCollider>()).Where(c => c != null))
            {
                var sprite = collider.gameObject.GetComponent<SpriteRenderer>().sprite;
                var p = collider.transform.position;
                var scale = collider.transform.localScale;
                var halfWidth = sprite.rect.width / sprite.pixelsPerUnit * scale.x / 2f;
                var halfHeight = sprite.rect.height / sprite.pixelsPerUnit * scale.y / 2f;
                if (System.Math.Abs(ray.origin.x - p.x) <= halfWidth && System.Math.Abs(ray.origin.y - p.y) <= halfHeight &&
                    (hitInfo.collider == null || p.z < hitInfo.collider.transform.position.z))
                {
                    hitInfo.collider = collider;
                }
            }
            return hitInfo.collider != null;
        }
    }
}
