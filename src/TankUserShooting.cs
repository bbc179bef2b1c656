/*
 * Drives the player's aiming and the on-screen reticle. Awake hooks the shoot button to Shot and
 * caches the reticle's UI rects. Each FixedUpdate turns the turret toward whatever the screen
 * centre points at, then casts along the barrel to find where a shot would go. It draws the
 * reticle there, with a ring sized to the gun's current spread. Shot forwards to the gun, which
 * ignores the call while reloading.
 */
using UnityEngine;
using UnityStandardAssets.Cameras;

public class TankUserShooting : MonoBehaviour
{
    private RectTransform aimRectTransform;
    private RectTransform aimCanvasRectTransform;
    private RectTransform aimBoundsRectTransform;

    private Tank m_Tank;                    // Reference to the tank, used to aim the turret and shoot.

    private void Awake ()
    {
        // The listener is removed by PlayerTank.OnDestroying when the tank is destroyed.
        Game.Instance.shootButton.onClick.AddListener(Shot);

        aimRectTransform = Game.Instance.aimTransform;
        aimCanvasRectTransform = Game.Instance.GetComponent<RectTransform>();
        aimBoundsRectTransform = Game.Instance.aimBounds.GetComponent<RectTransform>();
    }

    private void Start ()
    {
        m_Tank = GetComponent<Tank>();
    }

    private void FixedUpdate ()
    {
        Ray cameraRay = TankCam.Instance.cam.ScreenPointToRay(new Vector3(Screen.width* 0.5f, Screen.height * 0.5f));
        RaycastHit cameraHit = new RaycastHit();
        // The 500 range matches the fallback below: with no hit, the turret aims 500 units along
        // the camera's last forward direction.
        if (Physics.Raycast(cameraRay, out cameraHit, 500))
        {
            m_Tank.turret.LookAtPoint(cameraHit.point, Time.fixedDeltaTime);
        }
        else
        {
            m_Tank.turret.LookAtPoint(TankCam.Instance.lastCameraPosition + TankCam.Instance.lastCameraForward * 500, Time.fixedDeltaTime);
        }

        // The default aim point is 500 units down the barrel; the first hit along the barrel
        // replaces it.
        Vector3 aimPoint = m_Tank.turret.gunTForm.position + m_Tank.turret.gunTForm.forward * 500;
        Ray gunRay = new Ray(m_Tank.turret.gunTForm.position, m_Tank.turret.gunTForm.forward);
        if (Physics.Raycast(gunRay, out cameraHit, 500))
        {
            aimPoint = cameraHit.point;
        }

        // Spread radius at the aim distance, with 0.4 added to Dispersion: Dispersion 2 at 250
        // units gives 2.4 times 0.01 times 250, a radius of 6 units.
        float spread = (m_Tank.turret.gun.Dispersion + .4f )* 0.01f * Vector3.Distance(m_Tank.turret.gunTForm.position, aimPoint);

        Vector3 aimPoint2 = aimPoint + m_Tank.turret.transform.up * spread;
     
        Vector3 aimPointOnScreen = TankCam.Instance.cam.WorldToScreenPoint(aimPoint);
        Vector3 aimPoint2OnScreen = TankCam.Instance.cam.WorldToScreenPoint(aimPoint2);

        
        // The reticle is hidden when the aim point is behind the camera (negative z) or off
        // screen.
        if (aimPointOnScreen.z < 0 || aimPointOnScreen.x < 0 || aimPointOnScreen.x > Screen.width || aimPointOnScreen.y < 0 || aimPointOnScreen.y > Screen.height)
        {
            if (aimRectTransform.gameObject.activeSelf)
            {
                aimRectTransform.gameObject.SetActive(false);
            }
        }
        else
        {
            if (!aimRectTransform.gameObject.activeSelf)
            {
                aimRectTransform.gameObject.SetActive(true);
            }

            // Pixel positions become fractions of the screen and then canvas units, since the
            // canvas rect need not match the screen's pixel size.
            Vector2 point2dPercent = new Vector2(aimPointOnScreen.x / Screen.width, aimPointOnScreen.y / Screen.height);
            Vector2 boundsPercent = new Vector2(aimPoint2OnScreen.x / Screen.width, aimPoint2OnScreen.y / Screen.height);

            Vector2 aimPosition2d = new Vector2(aimCanvasRectTransform.rect.width * point2dPercent.x, aimCanvasRectTransform.rect.height * point2dPercent.y);
            Vector2 aimBounds2d = new Vector2(aimCanvasRectTransform.rect.width * boundsPercent.x, aimCanvasRectTransform.rect.height * boundsPercent.y);

            aimRectTransform.anchoredPosition = aimPosition2d;
            float delta = Vector2.Distance(aimPosition2d, aimBounds2d);
            // The reticle ring's diameter is twice the projected spread radius.
            aimBoundsRectTransform.sizeDelta = new Vector2(delta * 2, delta * 2);
        }
    }

    public void Shot()
    {
        m_Tank.turret.gun.Shot();
    }
}
