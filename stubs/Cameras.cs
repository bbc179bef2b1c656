// Replacement for the Standard Assets camera scripts, written from their caller (TankCam):
// PivotBasedCameraRig finds its Camera child and that camera's parent (the pivot), holds the target
// and calls FollowTarget every physics step; ProtectCameraFromWallClip puts the pivot and the camera
// in place each frame, pulled in front of the nearest collider between them that is not the target's.
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    public abstract class PivotBasedCameraRig : MonoBehaviour
    {
        protected Transform m_Target;
        protected Transform m_Cam;
        protected Transform m_Pivot;

        public Transform Target { get { return m_Target; } }

        protected virtual void Awake()
        {
            m_Cam = GetComponentInChildren<Camera>().transform;
            m_Pivot = m_Cam.parent;
        }

        public virtual void SetTarget(Transform newTransform)
        {
            m_Target = newTransform;
        }

        protected abstract void FollowTarget(float deltaTime);

        void FixedUpdate()
        {
            FollowTarget(Time.deltaTime);
        }
    }

    public class ProtectCameraFromWallClip : MonoBehaviour
    {
        public float camDistance;
        public Vector3 pivotLocalPos;
        public float closestDistance = 0.5f;

        void LateUpdate()
        {
            Transform cam = GetComponentInChildren<Camera>().transform;
            Transform pivot = cam.parent;
            PivotBasedCameraRig rig = GetComponent<PivotBasedCameraRig>();
            Transform tank = rig != null && rig.Target != null ? rig.Target.root : null;

            pivot.localPosition = pivotLocalPos;
            float distance = camDistance;
            foreach (RaycastHit hit in Physics.RaycastAll(pivot.position, -pivot.forward, camDistance, Physics.DefaultRaycastLayers))
            {
                if (!hit.collider.isTrigger && hit.collider.transform.root != tank && hit.distance - closestDistance < distance)
                    distance = Mathf.Max(hit.distance - closestDistance, closestDistance);
            }
            cam.localPosition = new Vector3(0, 0, -distance);
        }
    }
}
