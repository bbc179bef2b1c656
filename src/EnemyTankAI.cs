/*
 * Drives a tank without a player. Each physics step it picks the nearest tank in enemies that is
 * not destroyed and steers toward it along a NavMesh path. It turns the turret and fires once the
 * barrel lines up. The path is recomputed only when timer runs out, and steering follows a point
 * ahead on that path. Start hooks OnDestroying into the tank, so on death the Battle count drops,
 * the chassis stops and this component removes itself.
 */
using UnityEngine;
public class EnemyTankAI : MonoBehaviour
{
    public enum EnemyCase
    {
        wait,
        attack,
        defendPoint,
        defendWay,
    }
    public EnemyCase _enemyCase = EnemyCase.attack;
    public Transform target;
    private NavMeshPath nmp; //The NavMesh path the enemy will follow towards its target
    private float timer;
    private bool moveBack = false; //Reverses tread controls
    private float moveBackTimer;
    public Tank[] enemies = null;
    private Tank targetEnemie = null;
    public Tank tank;
    /// <summary>
    /// Passed to Battle.RemoveTank to choose which side's count goes down.
    /// </summary>
    public bool isFriend;
    public float attackShootingDistance;
    public float defendShootingDistance;


    /// <summary>
    /// Seconds between NavMesh path recalculations. The stored corners are reused in between while
    /// the tank moves.
    /// </summary>
    public float nmpResetTime = 1.0f;
    public float stopRadius = 2.0f;
    public float nextPointRadius = 10.0f; //The radius towards the next turning point before it looks towards that point
    public float brakeRadius = 8.0f;
    private void Awake()
    {
        // Awake overrides any inspector value, so every instance starts in attack.
        _enemyCase=EnemyCase.attack;
    }
    void Start()
    {
        // target is replaced by a new empty object placed at the scene origin.
        GameObject go = new GameObject();
        target = go.transform;
        tank = this.gameObject.GetComponent<Tank>();
        nmp = new NavMeshPath();
        // Plain assignment replaces any handler already stored on the tank.
        tank.OnDestroying = new Tank.HPDelegate(OnDestroying);
    }

    /// <summary>
    /// Reports the tank's end to the battle, stops the chassis and removes the driver.
    /// </summary>
    void OnDestroying()
    {
        Battle.Instance.RemoveTank(isFriend);
        // Zero input, so the chassis does not keep driving after this component is gone.
        tank.body.chassis.ExternalInput(0, 0);
        Destroy(this);
    }

  
    void FixedUpdate () {

        // timer stops just below zero, and GetPos reads that as "recalculate now". Because the
        // first step pushes it below zero at once, the first path is computed right away.
        if (timer >=0)
        {
            timer -= Time.fixedDeltaTime;
        }
        // Destroyed tanks are skipped; with none left there is no target.
        Tank nearTank = null;
        // With no live enemy, nearTank stays null and the distance stays MaxValue. GetPos and
        // TryShoot then do nothing that step.
        float nearTankDistance = float.MaxValue;
        for (int i = 0; i < enemies.Length; i++)
        {
            if (enemies[i].Destroyed) continue;
            float newDistance = Vector3.Distance(transform.position, enemies[i].transform.position);
            if (newDistance < nearTankDistance)
            {
                nearTankDistance = newDistance;
                nearTank = enemies[i];
            }
        }

        targetEnemie = nearTank;
        GetPos();
        // attackShootingDistance is the aiming range whatever _enemyCase holds.
        TryShoot(attackShootingDistance, nearTankDistance);
        
        // Draws the current path in red for debugging.
        for (int i = 0; i < nmp.corners.Length - 1;i++)
            Debug.DrawLine(nmp.corners[i], nmp.corners[i + 1], Color.red);
    }

    void TryShoot(float maxPlayerDistance, float playerDistance)
    {
        // The turret turns toward the target only inside maxPlayerDistance.
        if (targetEnemie != null && playerDistance < maxPlayerDistance)
        {
            tank.turret.LookAtPoint(targetEnemie.body.turretTForm.position, Time.fixedDeltaTime);
        }
        // Firing is checked at any distance. Beyond the turning range, a shot therefore needs the
        // barrel to already point at the target.
        if(targetEnemie != null)
        if (tank.turret.gun.Ready)
        {
            Ray ray = new Ray(tank.turret.gun.bulletPosition.position, tank.turret.gun.bulletPosition.forward);
            int shootableMask = ShootableLayers.LayerMask;
            RaycastHit hit = new RaycastHit();
            // The ray reaches 1.5 times the target's distance. It fires only if the first
            // shootable collider hit is on the tank-armor layer; the layer is the only thing
            // checked about what was hit.
            if (Physics.Raycast(ray, out hit, playerDistance * 1.5f, shootableMask))
            {
                if (hit.collider.gameObject.layer == ShootableLayers.TankArmorLayer)
                {
                    // Angle between the gun-to-target line and the barrel. Below 5 degrees counts
                    // as aimed.
                    float angle = Vector3.Angle(targetEnemie.body.turretTForm.position - tank.turret.gunTForm.position, tank.turret.gun.bulletPosition.forward);
                    if (angle < 5)
                        tank.turret.gun.Shot();
                }
            }
        }
    }

    /// <summary>
    /// Same look-ahead steering as GetPos, except the path is computed to the target's turret
    /// transform rather than its root position.
    /// </summary>
    void GetAttackPos()
    {
        Debug.Log("000");
        if (targetEnemie == null) return;

        if (timer < 0)
        {
            NavMesh.CalculatePath(transform.position, targetEnemie.body.turretTForm.position, -1, nmp);
            timer = nmpResetTime;
        }
        Vector3 pos = targetEnemie.body.turretTForm.position;
        bool nmpEnd = false;
        for (int i = 1; i < nmp.corners.Length; i++)
        {
            Debug.Log("ggg");
            float distance = Vector3.Distance(nmp.corners[i], transform.position);
            pos = nmp.corners[i];
            nmpEnd = true;
            if (distance > nextPointRadius)
            {
                float cornerDistance = Vector3.Distance(nmp.corners[i], nmp.corners[i - 1]);
                pos = Vector3.Lerp(nmp.corners[i], nmp.corners[i - 1], (distance - nextPointRadius) / cornerDistance);
                break;
            }
            {
                if (i >= nmp.corners.Length - 1)
                {
                    break;
                }
            }
        }
        if (nmpEnd)
        {
            Move(pos);
        }
        else
        {
            tank.body.chassis.ExternalInput(0, 0);
            nmp.ClearCorners();
        }
    }

    void GetPos()
    {
        // With no target the tank keeps its last chassis input.
        if (targetEnemie == null) return;
        if (timer < 0)
        {
            NavMesh.CalculatePath(transform.position, targetEnemie.transform.position, -1, nmp);
            timer = nmpResetTime;
        }
        Vector3 pos = targetEnemie.body.turretTForm.position;
        bool nmpEnd = false;
        // Walks corners from the second one onward. The first corner farther than nextPointRadius
        // gives a steering point pulled back along its segment. Example: corners A then B, 20
        // apart, with B 15 away and a radius of 10. Then t = (15-10)/20 = 0.25, so the point lies
        // a quarter of the way from B toward A.
        for (int i = 1; i < nmp.corners.Length; i++)
        {
            float distance = Vector3.Distance(nmp.corners[i], transform.position);
            pos = nmp.corners[i];
            // Set as soon as there are two corners. If every corner is within the radius, the last
            // corner becomes the steering point.
            nmpEnd = true;
            if (distance > nextPointRadius)
            {
                float cornerDistance = Vector3.Distance(nmp.corners[i], nmp.corners[i - 1]);
                pos = Vector3.Lerp(nmp.corners[i], nmp.corners[i - 1], (distance - nextPointRadius) / cornerDistance);
                break;
            }
            {
                if (i >= nmp.corners.Length - 1) 
                {
                    break;
                }
            }
        }
        // With fewer than two corners the tank stops and the path is cleared. It stays stopped
        // until timer triggers the next recalculation.
        if (nmpEnd)
        {
            Move(pos);
        }
        else
        {
            tank.body.chassis.ExternalInput(0, 0);
            nmp.ClearCorners();
        }
    }

    void Move(Vector3 point)
    {
        // The point is taken into the tank's local space. The angle is measured from local forward
        // (z) in the ground plane, and the turn is capped at 30 degrees. A point 15 degrees to the
        // right gives 0.5; past 30 degrees gives ±1, with the sign from local x.
        Vector3 localPlayerPos = transform.InverseTransformPoint(point);
        Vector2 playerPosition = new Vector2(localPlayerPos.x, localPlayerPos.z).normalized;
        float angle = Vector2.Angle(playerPosition, Vector2.up);
        // Throttle is always full, and only the turn is proportional.
        float direction = 1;
        float sideTurn = Mathf.Clamp(angle, 0, 30) / 30f * Mathf.Sign(localPlayerPos.x);
        if (moveBack)
        {
            tank.body.chassis.ExternalInput(-direction, -sideTurn);
        }
        else
        {
            tank.body.chassis.ExternalInput(direction, sideTurn);
        }
        
    }
}
