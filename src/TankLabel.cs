using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;

/// <summary>
/// Marker over a tank in the labels container: red for an enemy, green for an ally. It stands where
/// the tank's labelTFormPoint is seen through TankCam's camera and hides when that point is behind it.
/// </summary>
public class TankLabel : MonoBehaviour
{
    public RectTransform tform;
    public RectTransform parentRT;
    public Image image;
    public Transform target;

    public void SetRed()
    {
        image.color = Color.red;
    }

    public void SetGreen()
    {
        image.color = Color.green;
    }

    void LateUpdate()
    {
        if (target == null || TankCam.Instance == null)
        {
            return;
        }

        Vector3 point = TankCam.Instance.cam.WorldToScreenPoint(target.position);
        image.enabled = point.z > 0;
        tform.anchoredPosition = new Vector2(parentRT.rect.width * point.x / Screen.width, parentRT.rect.height * point.y / Screen.height);
    }
}
