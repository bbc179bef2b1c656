/*
 * Sets up a battle when the scene starts. Start builds the player's tank at this object's
 * position, fills the enemy and friend spawn points with AI tanks, links each AI to its list of
 * opponents, and passes the team sizes to Battle before starting it. Each spawn point gets
 * tankDetails[1] or tankDetails[0], depending on a random count of slots marked 1. BuildTank
 * assembles a chassis, a random turret, a random gun and a floating label. BuildPlayerTank reads
 * the chosen tank and upgrade flags from PlayerPrefs, scales health and damage, attaches the input
 * scripts and points the camera at the tank.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.Cameras;
using System.Collections.Generic;

public class TankFactory : MonoBehaviour
{
    /// <summary>
    /// Indexed by tank type: the saved CurrentTank for the player, and 0 or 1 for AI tanks.
    /// </summary>
    public TankDetails[] tankDetails;
    public Transform[] enemyPoints;
    /// <summary>
    /// Friendly AI spawn points; the player spawns separately at this object's transform.
    /// </summary>
    public Transform[] frendPoints;

    private Tank[] enemies;
    private Tank[] friends;

    void Start()
    {
        Tank playerTank = BuildPlayerTank(transform);

        int[] enemiesArr = new int[enemyPoints.Length];
        int[] friendsArr = new int[frendPoints.Length];

        // CurrentTank picks both the player's tank and how many stronger AI tanks appear. With 0
        // there is a 30% chance of one; otherwise Random.Range(1, 4) gives 1 to 3, since the int
        // overload excludes the upper bound.
        int num = 0;
        int select = PlayerPrefs.GetInt("CurrentTank", 0);
        if (PlayerPrefs.GetInt("CurrentTank", 0) < 1)
        {
            num = Random.Range(0f, 1f) < 0.3f ? 1 : 0; 
        }
        else
        {
            num = Random.Range(1, 4);
        }
        int enemNum = num;

        // This starts at index 0 to 2, so enemyPoints needs at least 3 entries. The walk goes
        // downward and wraps below index 0 to the last slot.
        int enmesPos = Random.Range(0, 3);
        // Marks num consecutive slots with 1, going down from the start index; for example, start
        // 0 with num 2 on five points marks slots 0 and 4.
        while (enemNum > 0)
        {
            enemNum--;
            enemiesArr[enmesPos] = 1;

            if ((--enmesPos) < 0)
            {
                enmesPos = enemiesArr.Length - 1;
            }
        }

        // When the player drives a tank other than 0, friends get one fewer stronger tank than the
        // enemies; num 3 with CurrentTank 2 marks two friend slots. The start index is 0 or 1, so
        // frendPoints needs at least two entries.
        enemNum = num - (select == 0 ? 0 : 1);
        enmesPos = Random.Range(0, 2);
        while (enemNum > 0)
        {
            enemNum--;
            friendsArr[enmesPos] = 1;

            if ((--enmesPos) < 0)
            {
                enmesPos = friendsArr.Length - 1;
            }
        }

        // Every enemy slot gets a tank; the marks only choose between tankDetails[1] and
        // tankDetails[0].
        enemies = new Tank[enemyPoints.Length];
        for (int i = 0; i < enemyPoints.Length; i++)
        {
            Tank tank = BuildTank(enemyPoints[i], enemiesArr[i]);
            enemies[i] = tank;
            enemies[i].tankLabel.SetRed();   
        }

        friends = new Tank[frendPoints.Length];
        for (int i = 0; i < frendPoints.Length; i++)
        {
            Tank tank = BuildTank(frendPoints[i], friendsArr[i]);
            friends[i] = tank;
            friends[i].tankLabel.SetGreen();
        }

        // Enemy AI targets the friends plus the player, who goes last; friendly AI targets only
        // the enemies array.
        Tank[] friendsAndPlayer = new Tank[friends.Length + 1];
        for (int i = 0; i < friends.Length; i++)
        {
            friendsAndPlayer[i] = friends[i];
        }
        friendsAndPlayer[friends.Length] = playerTank;

        for (int i = 0; i < enemies.Length; i++)
        {
            EnemyTankAI ai = enemies[i].gameObject.AddComponent<EnemyTankAI>();
            ai.tank = enemies[i];
            ai.isFriend = false;

            ai.enemies = friendsAndPlayer;
            // Both teams use the same AI tuning values.
            ai.nmpResetTime = 3;
            ai.nextPointRadius = 2;
            ai.brakeRadius = 4;
            ai.attackShootingDistance = 300;
        }

        for (int i = 0; i < friends.Length; i++)
        {
            EnemyTankAI ai = friends[i].gameObject.AddComponent<EnemyTankAI>();
            ai.tank = friends[i];
            ai.isFriend = true;
            ai.enemies = enemies;
            ai.nmpResetTime = 3;
            ai.nextPointRadius = 2;
            ai.brakeRadius = 4;
            ai.attackShootingDistance = 300;
        }

        // The player is counted in friendsCount, hence the plus one.
        Battle.Instance.enemiesCount = enemies.Length;
        Battle.Instance.friendsCount = friends.Length + 1;
        Battle.Instance.StartBattle();
    }

    void Update()
    {

    }
    
    /// <summary>
    /// num indexes tankDetails and must be in range. The turret and gun are picked at random from
    /// that entry's lists, which must not be empty.
    /// </summary>
    public Tank BuildTank(Transform spawnPoint, int num)
    {
        //build chassis
        GameObject chassis = Instantiate(tankDetails[num].chassisPref, spawnPoint.position, spawnPoint.rotation);
        chassis.name = "Tank";
        ChassisBody chassisBody = chassis.GetComponent<ChassisBody>();
        //build turret
        GameObject turret = Instantiate(tankDetails[num].turretPrefs[Random.Range(0, tankDetails[num].turretPrefs.Count)], chassisBody.turretTForm.position, chassisBody.turretTForm.rotation);
        turret.transform.parent = chassisBody.turretTForm;
        turret.name = "Turret";
        Turret turretBody = turret.GetComponent<Turret>();
        //build tank
        Tank tank = chassis.AddComponent<Tank>();
        tank.body = chassisBody;
        tank.turret = turretBody;
        // Total health is the sum of the chassis and turret values.
        tank.health = tank.maxHealth = chassisBody.health + turretBody.health;
        //build gun
        GameObject gun = Instantiate(tankDetails[num].gunPrefs[Random.Range(0, tankDetails[num].gunPrefs.Count)], turretBody.gunTForm.position, turretBody.gunTForm.rotation);
        // Parenting to the mount points makes the gun follow the turret, and the turret follow the
        // chassis.
        gun.transform.parent = turretBody.gunTForm;
        gun.name = "Gun";
        Gun gunBody = gun.GetComponent<Gun>();

        turretBody.gun = gunBody;

        //label
        GameObject labelObject = Instantiate<GameObject>(Game.Instance.tankLabelPref);
        TankLabel label = labelObject.GetComponent<TankLabel>();
        label.gameObject.SetActive(true);
        tank.tankLabel = label;
        label.parentRT = Game.Instance.tankLabelsContainer;
        label.tform.parent = label.parentRT;
        // Labels live under a shared UI container. Setting the parent keeps the world scale, so
        // localScale is reset to one afterward.
        label.tform.localScale = Vector3.one;

        return tank;
    }

    /// <summary>
    /// Builds the tank from tankDetails[CurrentTank], with index 0 when nothing is saved. Upgrade
    /// flags are the PlayerPrefs keys t{index}_t1 to _t3 for the turret and _g1 to _g3 for the gun;
    /// a value of 1 means the flag is set.
    /// </summary>
    public Tank BuildPlayerTank(Transform spawnPoint)
    {
        int currentTank = PlayerPrefs.GetInt("CurrentTank", 0);
        //build chassis
        GameObject chassis = Instantiate(tankDetails[currentTank].chassisPref, spawnPoint.position, spawnPoint.rotation);
        chassis.name = "Tank";
        ChassisBody chassisBody = chassis.GetComponent<ChassisBody>();
        //build turret

        int curTurr = -1;
        if(PlayerPrefs.GetInt("t" + currentTank + "_t1") == 1)
        {
            curTurr = 0;
        }
        if (PlayerPrefs.GetInt("t" + currentTank + "_t2") == 1)
        {
            curTurr = 1;
        }
        if (PlayerPrefs.GetInt("t" + currentTank + "_t3") == 1)
        {
            curTurr = 2;
        }

        // The turret and gun prefabs are always entry 0 of their lists; the flags only scale the
        // numbers below.
        GameObject turret = Instantiate(tankDetails[currentTank].turretPrefs[0], chassisBody.turretTForm.position, chassisBody.turretTForm.rotation);
        turret.transform.parent = chassisBody.turretTForm;
        turret.name = "Turret";
        Turret turretBody = turret.GetComponent<Turret>();
        //build tank
        Tank tank = chassis.AddComponent<Tank>();
        tank.body = chassisBody;
        tank.turret = turretBody;
        tank.health = tank.maxHealth = chassisBody.health + turretBody.health;

        // Health is scaled and truncated to int, so 333 with the first upgrade becomes 366, and
        // maxHealth follows so the tank starts at full health.
        switch (curTurr)
        {
            case 0:
                tank.health = (int)(tank.health * 1.1f);
                tank.maxHealth = tank.health;
                break;
            case 1:
                tank.health = (int)(tank.health * 1.25f);
                tank.maxHealth = tank.health;
                break;
            case 2:
                tank.health = (int)(tank.health * 1.5f);
                tank.maxHealth = tank.health;
                break;
            default:
                break;
        }

        int curGun = -1;
        if (PlayerPrefs.GetInt("t" + currentTank + "_g1") == 1)
        {
            curGun = 0;
        }
        if (PlayerPrefs.GetInt("t" + currentTank + "_g2") == 1)
        {
            curGun = 1;
        }
        if (PlayerPrefs.GetInt("t" + currentTank + "_g3") == 1)
        {
            curGun = 2;
        }

        //build gun
        GameObject gun = Instantiate(tankDetails[currentTank].gunPrefs[0], turretBody.gunTForm.position, turretBody.gunTForm.rotation);
        gun.transform.parent = turretBody.gunTForm;
        gun.name = "Gun";
        Gun gunBody = gun.GetComponent<Gun>();

        turretBody.gun = gunBody;

        // Bullet damage follows the same pattern: 40 becomes 50 with the second upgrade.
        switch (curGun)
        {
            case 0:
                turretBody.gun.bulletChars.damage = (int)(turretBody.gun.bulletChars.damage * 1.1);
                break;
            case 1:
                turretBody.gun.bulletChars.damage = (int)(turretBody.gun.bulletChars.damage * 1.25);
                break;
            case 2:
                turretBody.gun.bulletChars.damage = (int)(turretBody.gun.bulletChars.damage * 1.5);
                break;
            default:
                break;
        }

        //label
        GameObject labelObject = Instantiate<GameObject>(Game.Instance.tankLabelPref);
        TankLabel label = labelObject.GetComponent<TankLabel>();
        label.gameObject.SetActive(true);
        tank.tankLabel = label;
        label.parentRT = Game.Instance.tankLabelsContainer;
        label.tform.parent = label.parentRT;
        label.tform.localScale = Vector3.one;

        //scripts
        TankUserControl usrControl = tank.gameObject.AddComponent<TankUserControl>();
        TankUserShooting usrShooting = tank.gameObject.AddComponent<TankUserShooting>();

        PlayerTank playerTank = tank.gameObject.AddComponent<PlayerTank>();
        playerTank.tuc = usrControl;
        playerTank.tus = usrShooting;
        playerTank.tank = tank;

        // Damage and destruction events are routed to PlayerTank.
        tank.OnDamage = new Tank.HPDelegate(playerTank.OnDamage);
        tank.OnDestroying = new Tank.HPDelegate(playerTank.OnDestroying);

        // The label is built the same way as for AI tanks and then removed, so the player tank
        // ends with tankLabel set to null.
        Destroy(tank.tankLabel.gameObject);
        tank.tankLabel = null;

        //camera
        TankCam.Instance.SetTarget(tank.body.pov_00);
        // zooms needs at least three entries. TankCam.SetCam replaces the target with the chosen
        // zoom's pointOfView, so zooms 0 and 1 follow pov_01 and zoom 2 follows the gun mount.
        TankCam.Instance.zooms[0].pointOfView = tank.body.pov_01;
        TankCam.Instance.zooms[1].pointOfView = tank.body.pov_01;
        TankCam.Instance.zooms[2].pointOfView = tank.turret.gunTForm;

        return tank;
    }
}

/// <summary>
/// Serializable so each entry can be filled in the inspector, with one chassis prefab and lists of
/// interchangeable turret and gun prefabs.
/// </summary>
[System.Serializable]
public class TankDetails
{
    public GameObject chassisPref;
    public List<GameObject> turretPrefs;
    public List<GameObject> gunPrefs;
}
