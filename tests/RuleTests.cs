/*
 * Checks the rules beneath the battle tests: armour against shell depth and angle, shields,
 * scenery, battle end, upgraded enemy spawns, Escape per state, turret and gun limits, dispersion
 * and driver targets. Target and FireFromSide give a still target and repeatable side shots, and
 * Play.Armour sets an armour collider's thickness.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on: shells, battle end, tank factory, game states, turret, gun and computer drivers.</summary>
public class RuleTests
{
    /// <summary>An enemy tank without its driver, standing still at (100, 0, 100) with its front to -z.</summary>
    static Tank Target()
    {
        // With its driver removed and chassis input zeroed, the tank stays where it is placed.
        Tank target = Play.Side(false)[1];
        Object.Destroy(target.GetComponent<EnemyTankAI>());
        target.body.chassis.ExternalInput(0, 0);
        target.transform.position = new Vector3(100, 0, 100);
        target.transform.rotation = Quaternion.Euler(0, 180, 0);
        Host.Frame();
        return target;
    }

    static void FireFromSide(Tank target, int depth, float degrees = 0)
    {
        // With degrees 0 the shot comes from (90, 1, 100) at the centre; the 0.1 second lets the
        // shell arrive.
        Vector3 at = target.transform.position + Vector3.up;
        Vector3 from = at + Quaternion.Euler(0, degrees, 0) * new Vector3(-10, 0, 0);
        Play.Fire(from, at, depth);
        Host.Run(0.1f);
    }

    [Fact]
    public void ShellsPenetrateStopOrRicochetByArmour()
    {
        Play.Start("Game_0");
        Tank target = Target();
        ArmCollider hull = target.body.arms[0];
        Play.Armour(hull, 0.3f);
        // Against hull armour 0.3 a depth-80 shell stops and leaves 150 health; depth 100 goes
        // through for 75 to 125 damage.
        FireFromSide(target, 80);
        Assert.Equal(150, target.health);
        FireFromSide(target, 100);
        Assert.InRange(target.health, 25, 75);
        int health = target.health;
        Play.Armour(hull, 0.1f);
        Vector3 side = target.transform.position + new Vector3(-1.5f, 1, 0);
        // The shell's path runs about 76 degrees off the x axis (10 along x, 40 along z), so even
        // depth 1000 ricochets: no damage, and it heads back toward -x.
        Bullet shell = Play.Fire(side + new Vector3(-10, 0, -40), side, 1000);
        Host.Run(0.2f);
        Assert.Equal(health, target.health);
        Assert.True(shell.transform.forward.x < 0);
    }

    [Fact]
    public void AShieldInFrontTakesItsThicknessOffTheShellsDepthFirst()
    {
        Play.Start("Game_0");
        Tank target = Target();
        Play.Armour(target.body.arms[0], 0.35f);
        Play.Armour(target.body.arms[1], 0.2f);
        // From 13 units in front a depth-150 shell is stopped while the 0.2 shield stands before
        // the 0.35 hull. It goes through once the shield is 0.
        Vector3 front = target.transform.position + new Vector3(0, 1, -13);
        Play.Fire(front, front + Vector3.forward, 150);
        Host.Run(0.1f);
        Assert.Equal(150, target.health);
        Play.Armour(target.body.arms[1], 0);
        Play.Fire(front, front + Vector3.forward, 150);
        Host.Run(0.1f);
        Assert.True(target.health < 150);
    }

    [Fact]
    public void SceneryStopsAShellAndAPropBreaksUnderOne()
    {
        Play.Start("Game_0");
        Tank target = Target();
        GameObject wall = new GameObject("Wall");
        // A wall on the static environment layer at x 95, between the shooter at 90 and the tank,
        // stops even depth 1000.
        wall.layer = ShootableLayers.StaticEnvironmentLayer;
        wall.transform.position = new Vector3(95, 0, 100);
        wall.AddComponent<BoxCollider>().size = new Vector3(0.5f, 4, 4);
        FireFromSide(target, 1000);
        Assert.Equal(150, target.health);

        Play.Fire(new Vector3(8, 1, 5), new Vector3(8, 1, 15), 100);
        Host.Run(0.1f);
        Assert.Null(Play.Active("Crate"));
        Assert.Equal(1, Play.Count("sound: thud"));
    }

    [Fact]
    public void BothSidesGoneOnOneStepIsAWin()
    {
        Play.Start("Game_0");
        foreach (Tank t in Object.FindObjectsOfType<Tank>()) t.Damage(1000);
        Host.Run(3.5f);
        Assert.Equal(Game.GameState.Win, Game.Instance.state);
        Assert.Equal(100, PlayerPrefs.GetInt("Coins"));
    }

    [Fact]
    public void EveryUpgradedEnemyDrawnGetsAPointOfItsOwn()
    {
        Play.Start("StartMenu");
        PlayerPrefs.SetInt("CurrentTank", 2);
        PlayerPrefs.SetInt("Tank2", 1);
        PlayerPrefs.Save();
        int upgraded = 0;
        for (int seed = 1; seed <= 12; seed++)
        {
            // Each seed's scene is loaded, then two draws are replayed with that seed; the first
            // seed drawing 3 with start not 0 must spawn three enemies at health 175.
            Play.Start("Game_0", false, seed);
            Random.InitState(seed);
            int drawn = Random.Range(1, 4);
            int start = Random.Range(0, 3);
            if (drawn < 3 || start == 0) continue;
            Play.Start("Game_0", false, seed);
            upgraded = Play.Side(false).Count(t => t.maxHealth == 175);
            break;
        }
        Assert.Equal(3, upgraded);
    }

    [Fact]
    public void EscapeActsByState()
    {
        Play.Start("Game_0");
        Game.Instance.state = Game.GameState.None;
        Host.Frame();
        // In state None a frame sets timeScale to 0; Escape in Lose or Win loads MainMenu without
        // quitting.
        Assert.Equal(0, Time.timeScale);
        Game.Instance.state = Game.GameState.Lose;
        Commands.Key(KeyCode.Escape);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.False(Host.quit);
        Play.Restart("Game_0");
        Game.Instance.Win();
        Commands.Key(KeyCode.Escape);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.False(Host.quit);
    }

    [Fact]
    public void TurretTurnsAtItsSpeedAndTheGunStaysInItsLimits()
    {
        Play.Start("Game_0");
        Turret turret = Target().turret;
        float angle = turret.turretAngle;
        // A 0.1-second step toward a point almost behind turns the turret 4.5 degrees; elevation
        // is held between 20 up and -10 down.
        turret.LookAtPoint(turret.transform.TransformPoint(new Vector3(-1, 0, -50)), 0.1f);
        Assert.Equal(4.5f, Mathf.Repeat(angle - turret.turretAngle, 360), 3);
        turret.LookAtPoint(turret.transform.position + new Vector3(0, 100, 0), 10);
        Assert.Equal(20, turret.gunAngle, 3);
        turret.LookAtPoint(turret.transform.position + new Vector3(0, -100, 0), 10);
        Assert.Equal(-10, turret.gunAngle, 3);
    }

    [Fact]
    public void GunReloadsAndItsPenaltiesAreCappedAndDecay()
    {
        Play.Start("Game_0");
        Gun gun = Object.Instantiate(Play.Player.turret.gun.gameObject).GetComponent<Gun>();
        Host.Frame();
        float base_ = gun.Dispersion;
        Assert.False(gun.Ready);
        Host.Run(2.5f);
        Assert.True(gun.Ready);
        gun.AddTurretDispersion(10);
        gun.AddGunDispersion(10);
        // Penalties of 10 give 4 times base, a large velocity penalty caps at 10 times, and all
        // decay within a second. Angular penalties then give 2 times and 1 + 5 + 0.06 × 40 = 8.4
        // times.
        Assert.Equal(base_ * 4, gun.Dispersion, 4);
        gun.AddVelocityDispersion(100, 20);
        Assert.Equal(base_ * 10, gun.Dispersion, 4);
        Host.Run(1);
        Assert.Equal(base_, gun.Dispersion, 4);
        gun.AddAngularVelocityDispersion(2, 40);
        Assert.Equal(base_ * 2, gun.Dispersion, 4);
        gun.AddAngularVelocityDispersion(100, 40);
        Assert.Equal(base_ * (1 + 5 + 0.06f * 40), gun.Dispersion, 4);
    }

    [Fact]
    public void ComputerDriversPickTheNearestLiveOpponentAndAWreckFiresNoMore()
    {
        Play.Start("Game_0");
        Tank[] enemies = Play.Side(false);
        EnemyTankAI friend = Play.Side(true)[0].GetComponent<EnemyTankAI>();
        enemies[0].Damage(1000);
        Host.Frame();
        // With enemy 0 wrecked, the friend targets enemy 1 and the wreck loses its driver; a dead
        // player's Shoot leaves the gun loaded.
        Assert.Same(enemies[1], Play.Get<Tank>(friend, "targetEnemie"));
        Assert.Equal(2, Battle.Instance.enemiesCount);
        Assert.Null(enemies[0].GetComponent<EnemyTankAI>());

        Tank player = Play.Player;
        player.Damage(1000);
        Host.Run(3);
        Commands.Click("Shoot");
        Assert.True(player.turret.gun.Ready);
    }
}
