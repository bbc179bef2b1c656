using UnityEngine;

/// <summary>
/// Drives the hull through its Rigidbody: vert x speed along its forward axis and hor x angularSpeed
/// degrees a second around its up axis, once per physics step. Moving and turning widen the gun's aim.
/// </summary>
public class TankChassis : AbstractChassis
{
    public Rigidbody rb;

    public override void ExternalInput(float vert, float hor)
    {
        rb.velocity = transform.forward * (vert * speed);
        transform.rotation = transform.rotation * Quaternion.Euler(0, hor * angularSpeed * Time.fixedDeltaTime, 0);

        Tank tank = GetComponent<Tank>();
        if (tank != null && tank.turret != null && tank.turret.gun != null)
        {
            float velocity = Mathf.Abs(vert * speed);
            float angularVelocity = Mathf.Abs(hor * angularSpeed);
            tank.turret.gun.AddVelocityDispersion(velocity, velocity);
            tank.turret.gun.AddAngularVelocityDispersion(angularVelocity, angularVelocity);
        }
    }
}
