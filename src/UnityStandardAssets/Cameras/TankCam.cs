using System;
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    public class TankCam : PivotBasedCameraRig
    {
        // This script is designed to be placed on the root object of a camera rig,
        // comprising 3 gameobjects, each parented to the next:

        // 	Camera Rig
        // 		Pivot
        // 			Camera

        [SerializeField] private bool m_LockCursor = false;               // Whether the cursor should be hidden and locked.
        [SerializeField] private bool m_VerticalAutoReturn = false;       // set wether or not the vertical axis should auto return

        [SerializeField] private float m_MoveSpeed = 1f;                      // How fast the rig will move to keep up with the target's position.
        [SerializeField][Range(0f, 10f)] private float m_TurnSpeed = 1.5f;   // How fast the rig will rotate from user input.
        [SerializeField] private float m_TurnSmoothing = 0.1f;                // How much smoothing to apply to the turn input, to reduce mouse-turn jerkiness
        [SerializeField] private float m_TiltMax = 75f;                   // The maximum value of the x axis rotation of the pivot.
        [SerializeField] private float m_TiltMin = 45f;                   // The minimum value of the x axis rotation of the pivot.
        private const float k_LookDistance = 100f;        // How far in front of the camera the camera rig is focusing.
        public static TankCam Instance;

        public float startLookAngle = 0.0f;
        private float m_LookAngle;                    // The rig's y axis rotation.
        private float m_TiltAngle;                    // The pivot's x axis rotation.
        private Vector3 m_PivotEulers;
        private Quaternion m_PivotTargetRot;
        private Quaternion m_TransformTargetRot;

        private float divs = 1f;

        private float smoothX;
        private float smoothY;
        private float smoothXvelocity;
        private float smoothYvelocity;
        private bool isTouch = false;
        private int toucheId;

        public float relativeMouseSencity;
        private float mouseSensity;
        private Vector2 lastPosition;

        public Vector3 lastCameraPosition;
        public Vector3 lastCameraForward;

        public Camera cam;
        public ProtectCameraFromWallClip camScript;
        //zooms
        private bool isZoom = false;
        public int zoomLevel;
        public ZoomStats[] zooms;

        // untoucheZones for information and camera control
        private Rect[] noToucheZones = new Rect[2];

        protected override void Awake()
        {
            base.Awake();
            // Lock or unlock the cursor.
            Instance = this;
            Cursor.lockState = m_LockCursor ? CursorLockMode.Locked : CursorLockMode.None;
            Cursor.visible = !m_LockCursor;
            m_PivotEulers = m_Pivot.rotation.eulerAngles;

            m_PivotTargetRot = m_Pivot.transform.localRotation;
            m_TransformTargetRot = transform.localRotation;

            // Height over width, so a vertical drag moves the same fraction of the tilt range as a
            // horizontal drag of the same fraction of width. Example: 1080 / 1920 = 0.5625.
            divs = (Screen.height * 1.0f) / (Screen.width * 1.0f);
            m_LookAngle = startLookAngle;

            // Touches that begin inside these screen rects never start a camera drag. Both sizes
            // are scaled by width, so the zones keep their proportions across resolutions.
            noToucheZones[0] = new Rect(0, 0, 0.25f * Screen.width, 0.25f * Screen.width);
            noToucheZones[1] = new Rect(0.85f * Screen.width, 0, 0.25f * Screen.width, 0.6f * Screen.width);
        }

        private void Start()
        {
            foreach(ZoomStats zoom in zooms)
            {
                // Per-zoom sensitivity is divided by screen width here, so a full-width swipe
                // turns the same amount on any resolution. This must run before SetCam, which
                // copies mouseSensity.
                zoom.mouseSensity = zoom.relativeMouseSencity / Screen.width;
            }

            // The zoom level always resets to 0 on start, and SetCam then also retargets the rig
            // to that zoom's pointOfView.
            zoomLevel = 0;
            SetCam(zoomLevel);
        }

        protected void Update()
        {
            HandleRotationMovement();
            if (m_LockCursor && Input.GetKeyDown(KeyCode.Escape))
            {
                Cursor.lockState = m_LockCursor ? CursorLockMode.Locked : CursorLockMode.None;
                Cursor.visible = !m_LockCursor;
            }
        }

        private void OnDisable()
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

		protected override void FollowTarget(float deltaTime)
		{
            if (m_Target == null)
            {
                return;
            }

                transform.position = Vector3.Lerp(transform.position, m_Target.position, deltaTime * m_MoveSpeed);
        }

        private void HandleRotationMovement()
        {
            // With the game paused (timeScale 0) no rotation is applied, and the tracked touch is
            // kept for when play resumes.
            if(Time.timeScale < float.Epsilon)
            {
                return;
            }

            float x = 0.0f;
            float y = 0.0f;

            if(isTouch)
            {
                // This is cleared first and set again only if the tracked finger is still down and
                // not Ended. A lost or lifted finger therefore ends the drag, and the next frame
                // looks for a new one.
                isTouch = false;
                if(Input.touchCount > 0)
                {
                    foreach (Touch tc in Input.touches)
                    {
                        if (tc.fingerId == toucheId)
                        {
                            if(tc.phase != TouchPhase.Ended)
                            {
                                isTouch = true;
                                // Only the delta since the last frame is used, so turning stops as
                                // soon as the finger stops moving, even while it is still held.
                                Vector2 touchPos = tc.position - lastPosition;
                                lastPosition = tc.position;

                                touchPos *= mouseSensity;
                                x = touchPos.x;
                                y = touchPos.y * divs;
                            }
                            break;
                        }
                    }
                }
            }
            else
            {
                if (Input.touchCount > 0)
                {
                    foreach (Touch tc in Input.touches)
                    {
                        // Only a touch that begins in this frame can become the camera finger. A
                        // finger that was already down, such as one on the joystick, is never
                        // picked up later.
                        if (tc.phase == TouchPhase.Began)
                        {
                            bool isZonesTouch = true;
                            foreach(Rect zone in noToucheZones)
                            {
                                if (zone.Contains(tc.position))
                                {
                                    isZonesTouch = false;
                                }
                            }
                            if (isZonesTouch)
                            {
                                isTouch = true;
                                toucheId = tc.fingerId;
                                lastPosition = tc.position;
                                // The first touch outside the zones wins. Later new touches in the
                                // same frame are ignored until this finger is lifted.
                                break;
                            }
                        }
                    }
                }

            }
            if(m_TurnSmoothing > 0)
            {
                // The interpolation factor is m_TurnSmoothing * deltaTime, so with the default 0.1
                // at 60 fps it is about 0.0017 per frame.
                smoothX = Mathf.Lerp(smoothX, x, m_TurnSmoothing * Time.deltaTime);
                smoothY = Mathf.Lerp(smoothY, y, m_TurnSmoothing * Time.deltaTime);
            }
            else
            {
                smoothX = x;
                smoothY = y;
            }

            // Adjust the look angle by an amount proportional to the turn speed and horizontal input.
            m_LookAngle += smoothX * m_TurnSpeed;

            // Rotate the rig (the root object) around Y axis only:
            m_TransformTargetRot = Quaternion.Euler(0f, m_LookAngle, 0f);

            if (m_VerticalAutoReturn)
            {
                // For tilt input, we need to behave differently depending on whether we're using mouse or touch input:
                // on mobile, vertical input is directly mapped to tilt value, so it springs back automatically when the look input is released
                // we have to test whether above or below zero because we want to auto-return to zero even if min and max are not symmetrical.
                m_TiltAngle = y > 0 ? Mathf.Lerp(0, -m_TiltMin, y) : Mathf.Lerp(0, m_TiltMax, -y);
            }
            else
            {
                // on platforms with a mouse, we adjust the current angle based on Y mouse input and turn speed
                m_TiltAngle -= y * m_TurnSpeed;
                // and make sure the new value is within the tilt range
                m_TiltAngle = Mathf.Clamp(m_TiltAngle, -m_TiltMin, m_TiltMax);
            }

            // Tilt input around X is applied to the pivot (the child of this object)
            m_PivotTargetRot = Quaternion.Euler(m_TiltAngle, m_PivotEulers.y , m_PivotEulers.z);

            if (m_TurnSmoothing > 0)
            {
                m_Pivot.localRotation = Quaternion.Slerp(m_Pivot.localRotation, m_PivotTargetRot, m_TurnSmoothing * Time.deltaTime);
                transform.localRotation = Quaternion.Slerp(transform.localRotation, m_TransformTargetRot, m_TurnSmoothing * Time.deltaTime);
            }
            else
            {
                m_Pivot.localRotation = m_PivotTargetRot;
                transform.localRotation = m_TransformTargetRot;
            }
            // TankUserShooting reads these values as a fallback aim ray when its centre-screen
            // raycast hits nothing.
            lastCameraPosition = m_Cam.position;
            lastCameraForward = m_Cam.forward;
        }

        public void Zoom()
        {
            // This cycles through the zoom levels and wraps back to 0 after the last one.
            zoomLevel++;

            if(zoomLevel >= zooms.Length)
            {
                zoomLevel = 0;
            }
            SetCam(zoomLevel);
        }

        /// <summary>
        /// zoomLvl must be a valid index into zooms. Changing the zoom also changes the follow
        /// target, the camera distance, the pivot height and the FOV together.
        /// </summary>
        public void SetCam(int zoomLvl)
        {
            camScript.camDistance = zooms[zoomLvl].camDistance;
            camScript.pivotLocalPos = new Vector3(0, zooms[zoomLvl].pivotHeight, 0);
            mouseSensity = zooms[zoomLvl].mouseSensity;
            // This replaces any target set through SetTarget. TankFactory relies on this by
            // putting its points of view into zooms[0..2].
            m_Target = zooms[zoomLvl].pointOfView;
            cam.fieldOfView = zooms[zoomLvl].fildOfView;
        }
    }

    [Serializable]
    public class ZoomStats
    {
        public float relativeMouseSencity = 0.0f;
        /// <summary>
        /// This is derived in Start from relativeMouseSencity divided by Screen.width. Values set
        /// in the inspector are overwritten there.
        /// </summary>
        [HideInInspector]
        public float mouseSensity = 0.0f;
        public float pivotHeight = 0.0f;
        public float camDistance = 0.0f;
        public float fildOfView = 0.0f;
        public Transform pointOfView;
    }
}
