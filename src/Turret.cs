/*
 * Aims a turret and its gun toward a world point one step at a time. LookAtPoint first turns the
 * turret about its local Y by at most turretRotationSpeed times deltaTime. It then re-measures the
 * target from the gun mount and pitches the gun by at most gunRotationSpeed times deltaTime,
 * within limits that depend on the current yaw. The actual degrees moved on each axis go to the
 * gun as dispersion penalties.
 */
using UnityEngine;

public class Turret : MonoBehaviour
{
    public Transform gunTForm;

    public float turretRotationSpeed = 45;
    public float turretAngle;

    public float gunRotationSpeed = 30;
    public float gunAngle;
    public AnimationCurve minVertAngles;
    public AnimationCurve maxVertAngles;
    public float minHorAngle = -180;
    public float maxHorAngle = 180;

    public Gun gun;

    public ArmCollider[] arms;

    public int health;

    void Start()
    {
        turretAngle = gunAngle = 0;
    }

    public void LookAtPoint(Vector3 target, float deltaTime)
    {

        Vector3 dir = transform.InverseTransformPoint(target);
        // The target is measured from the gun's horizontal offset, so yaw is taken about the
        // mount's axis.
        dir -= new Vector3(gunTForm.localPosition.x, 0, gunTForm.localPosition.z);
        Vector3 globdir = transform.TransformPoint(dir);

        Vector3 tempDir = new Vector3(dir.x, 0, dir.z);

        float lr = Vector3.Dot(Vector3.right, tempDir);
        float angle = Vector3.Angle(Vector3.forward, tempDir);

        float tempAngle = turretAngle;
        // The step is capped by the remaining angle so the turret does not overshoot; at 45
        // degrees per second with a 0.02 second step, it moves 0.9 degrees.
        turretAngle += Mathf.Min(turretRotationSpeed * deltaTime, angle) * Mathf.Sign(lr);
        // Limits beyond ±179 mean free rotation. The angle then wraps into 0 to 360, and tempAngle
        // shifts by the same amount so the measured turn stays the true step.
        if (minHorAngle > -179)
        {
            if (turretAngle < minHorAngle)
            {
                turretAngle = minHorAngle;
            }
        }else
        {
            if (turretAngle < 0)
            {
                turretAngle += 360;
                tempAngle += 360;
            }
        }
        if (maxHorAngle < 179)
        {
            if (turretAngle > maxHorAngle)
            {
                turretAngle = maxHorAngle;
            }
        }
        else
        {
            if (turretAngle > 360)
            {
                turretAngle -= 360;
                tempAngle -= 360;
            }
        }

        float turnAngle = Mathf.Abs(tempAngle - turretAngle);
        gun.AddTurretDispersion(turnAngle);

        transform.localRotation = Quaternion.Euler(0, turretAngle, 0);

        dir = gunTForm.InverseTransformPoint(target);

        Vector3 gunDir = new Vector3(0, dir.y, dir.z);
        float ud = Vector3.Dot(Vector3.up, gunDir);
        angle = Vector3.Angle(gunDir, Vector3.forward);

        float tempgunAngle = gunAngle;
        gunAngle += Mathf.Min(gunRotationSpeed * deltaTime, angle) * Mathf.Sign(ud);
        gunAngle = Mathf.Clamp(gunAngle, minVertAngles.Evaluate(turretAngle), maxVertAngles.Evaluate(turretAngle));

        gun.AddGunDispersion(Mathf.Abs(gunAngle - tempgunAngle));

        // Negated because a positive Euler X angle pitches the barrel down.
        gunTForm.localRotation = Quaternion.Euler(-gunAngle, 0, 0);

        Debug.DrawLine(gunTForm.position, gunTForm.position + gunTForm.forward * 100, Color.magenta);
    }
}
