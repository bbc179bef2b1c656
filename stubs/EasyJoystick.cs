// Replacement for the EasyJoystick on-screen stick, written from its callers (Game, TankUserControl):
// a touch that begins in its circle in the bottom-left corner drives JoystickTouch (offset from the
// centre / radius, length at most 1) until it is lifted; then it is zero.
using UnityEngine;

public class EasyJoystick : MonoBehaviour
{
    public Vector2 center = new Vector2(160, 160);
    public float radius = 100;
    int finger = -1;

    public Vector2 JoystickTouch { get; private set; }

    void Update()
    {
        Vector2 stick = Vector2.zero;
        bool held = false;
        foreach (Touch t in Input.touches)
        {
            if (finger < 0 && t.phase == TouchPhase.Began && (t.position - center).magnitude <= radius)
                finger = t.fingerId;
            if (t.fingerId == finger && t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
            {
                held = true;
                stick = (t.position - center) / radius;
                if (stick.magnitude > 1) stick = stick.normalized;
            }
        }
        if (!held) finger = -1;
        JoystickTouch = stick;
    }
}
