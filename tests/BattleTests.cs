/*
 * Plays battle scenes end to end and checks what the player meets, from setup, driving, aiming and
 * firing to damage, computer tanks, winning, losing, pause, camera, ads, props and the timer. Each
 * test opens a scene with Play.Start or Play.Restart, which keeps saved PlayerPrefs. It then acts
 * through Commands, advances the simulation with Host.Frame or Host.Run, and asserts; Play.Count
 * counts printed lines such as sounds, scenes and ads.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;
using Xunit;

/// <summary>Jobs 10 to 22: the battle as the player sees it.</summary>
public class BattleTests
{
    [Fact]
    public void BattleIsSetUpFromTheHangarChoiceAndUpgrades()
    {
        Play.Start("StartMenu");
        // Owns tank 1 with two shield and three gun upgrade levels and selects it; saving before
        // Restart carries this into the battle.
        foreach (string key in new[] { "Tank1", "t1_t1", "t1_t2", "t1_g1", "t1_g2", "t1_g3" }) PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.SetInt("CurrentTank", 1);
        PlayerPrefs.Save();
        Play.Restart("Game_0");
        Tank player = Play.Player;
        // Health is 175 × 1.25 = 218.75, cut to 218, and gun damage is 60 × 1.5 = 90.
        Assert.Equal((int)(175 * 1.25f), player.maxHealth);
        Assert.Equal(player.maxHealth, player.health);
        Assert.Equal((int)(60 * 1.5), player.turret.gun.bulletChars.damage);
        // The factory's prefab gun keeps 60, so the upgrade goes to the spawned gun and is not
        // written back to the prefab.
        Assert.Equal(60, Play.One<TankFactory>().tankDetails[1].gunPrefs[0].GetComponent<Gun>().bulletChars.damage);
        Assert.Null(player.tankLabel);
        TankFactory factory = Play.One<TankFactory>();
        Tank[] enemies = Play.Side(false), friends = Play.Side(true);
        Assert.Equal(3, enemies.Length);
        Assert.Equal(2, friends.Length);
        for (int i = 0; i < 3; i++) Assert.True(Vector3.Distance(factory.enemyPoints[i].position, enemies[i].transform.position) < 1);
        Assert.All(enemies, t => Assert.Equal(Color.red, t.tankLabel.image.color));
        Assert.All(friends, t => Assert.Equal(Color.green, t.tankLabel.image.color));
        Assert.Equal(3, Battle.Instance.enemiesCount);
        // Three friends counted against two friendly tanks means the count includes the player,
        // whom Play.Side(true) leaves out.
        Assert.Equal(3, Battle.Instance.friendsCount);
        Assert.Equal(Game.GameState.Game, Game.Instance.state);
    }

    [Fact]
    public void TheStickDrivesAndTurnsLettingGoStopsAndDrivingWidensTheAim()
    {
        Play.Start("Game_0");
        Tank player = Play.Player;
        float aim = player.turret.gun.Dispersion;
        // One second of full stick carries the tank 6 to 10 units and more than doubles gun
        // dispersion.
        Commands.Stick(0, 1);
        Host.Run(1);
        Assert.InRange(player.transform.position.z, 6, 10);
        Assert.True(player.turret.gun.Dispersion > 2 * aim);
        Commands.Stick(1, 0);
        Host.Run(1);
        Assert.InRange(player.transform.eulerAngles.y, 30, 45);
        Commands.Stick(0, 0);
        // After one frame for the release to take hold, the tank moves less than 0.0005 in half a
        // second.
        Host.Frame();
        Vector3 stopped = player.transform.position;
        Host.Run(0.5f);
        Assert.Equal(0, Vector3.Distance(stopped, player.transform.position), 3);
    }

    [Fact]
    public void TurretFollowsTheScreenCentreReticleShowsTheAimAndReloadFills()
    {
        Play.Start("Game_0");
        Turret turret = Play.Player.turret;
        Game game = Game.Instance;
        Commands.Drag(300, 0);
        float look = TankCam.Instance.transform.eulerAngles.y;
        Assert.InRange(look, 20, 60);
        Host.Frame();
        float angle = turret.turretAngle;
        Host.Frame();
        // Per frame the turret turns between 0.1 and 45 × 0.02 + 0.01 = 0.91 degrees, which is 45
        // degrees per second at 0.02-second frames.
        Assert.InRange(turret.turretAngle - angle, 0.1f, 45 * 0.02f + 0.01f);
        Host.Run(2.5f);
        // After 2.5 seconds the turret is within 3 degrees of the camera and the reticle within 40
        // pixels of a 1280-wide screen's centre. The unfired reload bar is full.
        Assert.InRange(turret.turretAngle, look - 3, look + 3);
        Assert.InRange(game.aimTransform.anchoredPosition.x, 1280 / 2 - 40, 1280 / 2 + 40);
        Assert.True(game.aimBounds.rectTransform.sizeDelta.x > 0);
        Assert.Equal(1, game.reloadProgressImage.fillAmount, 3);
    }

    [Fact]
    public void ShootFiresOnceReloadedWithSmokeAndSound()
    {
        Play.Start("Game_0");
        Gun gun = Play.Player.turret.gun;
        // The gun has not reloaded yet, so this first click fires no shell.
        Commands.Click("Shoot");
        Assert.DoesNotContain(Object.FindObjectsOfType<Bullet>(), b => Vector3.Distance(b.transform.position, gun.bulletPosition.position) < 10);
        Host.Run(2.5f);
        int shots = Play.Count("sound: shoot");
        Commands.Click("Shoot");
        Assert.False(gun.Ready);
        Bullet shell = Object.FindObjectsOfType<Bullet>().First(b => Vector3.Distance(b.transform.position, gun.bulletPosition.position) < 10);
        Assert.True(Vector3.Angle(shell.transform.forward, gun.bulletPosition.forward) < 3);
        Assert.NotEmpty(Object.FindObjectsOfType<Explosion>());
        Assert.True(Play.Count("sound: shoot") > shots);
    }

    [Fact]
    public void AShellThroughArmourDamagesTheTankAndLeavesADecal()
    {
        Play.Start("Game_0");
        Tank target = Play.Side(false)[1];
        // A depth-200 shell from 10 units on the tank's -x side, at height 1, must take 75 to 125
        // off its 150 health.
        Play.Fire(target.transform.position + new Vector3(-10, 1, 0), target.transform.position + new Vector3(0, 1, 0), 200);
        Host.Run(0.1f);
        Assert.InRange(target.health, 150 - 125, 150 - 75);
        Assert.Contains(Object.FindObjectsOfType<Decal>(), d => d.transform.root == target.transform);
    }

    [Fact]
    public void DamageShowsOnTheBarAndAtZeroTheTankExplodesStopsAndLeaves()
    {
        Play.Start("Game_0");
        Tank player = Play.Player;
        Game game = Game.Instance;
        Assert.Null(Play.Active("AddHealth"));
        player.Damage(30);
        // 30 damage leaves the bar at 0.8, so full health is 150.
        Assert.Equal(0.8f, game.playerHealthBar.fillAmount, 3);
        Assert.NotNull(Play.Active("AddHealth"));
        int explosions = Object.FindObjectsOfType<Explosion>().Length;
        player.Damage(200);
        Assert.True(player.Destroyed);
        // The wreck drops the friends count from 3 to 2, hides the refill button, explodes and
        // ignores the stick.
        Assert.Equal(2, Battle.Instance.friendsCount);
        Assert.Null(Play.Active("AddHealth"));
        Assert.True(Object.FindObjectsOfType<Explosion>().Length > explosions);
        Commands.Stick(0, 1);
        Host.Run(0.5f);
        Assert.Equal(0, player.transform.position.z, 3);
    }

    [Fact]
    public void AComputerTankDrivesAtTheNearestOpponentAndFiresWhenLinedUp()
    {
        Play.Start("Game_0");
        EnemyTankAI ai = Play.Side(false)[1].GetComponent<EnemyTankAI>();
        Host.Frame();
        // Play.Get reads the driver's targetEnemie field, which holds the player after one frame.
        Assert.Same(Play.Player, Play.Get<Tank>(ai, "targetEnemie"));
        float distance = Vector3.Distance(ai.transform.position, Play.Player.transform.position);
        bool fired = false;
        // The 200-frame bound makes a driver that never fires fail the assertion instead of
        // looping.
        for (int i = 0; i < 200 && !fired; i++)
        {
            Host.Frame();
            fired = ai.tank.turret.gun.ReloadingProgress > 0.9f && ai.tank.turret.gun.Ready == false && Time.time > 2.6f;
        }
        Assert.True(fired);
        Assert.True(Vector3.Distance(ai.transform.position, Play.Player.transform.position) < distance - 10);
    }

    [Fact]
    public void AllEnemiesGoneWinsHundredCoinsAndThePanelOwnSideGoneLoses()
    {
        Play.Start("Game_0");
        foreach (Tank t in Play.Side(false)) t.Damage(1000);
        Host.Run(0.1f);
        Assert.Equal(100, PlayerPrefs.GetInt("Coins"));
        Host.Run(2.5f);
        // Three kills pay 100 coins within 0.1 second; the win panel shows only between 2.6 and
        // 3.6 seconds later, and the coins are not paid again.
        Assert.Null(Play.Active("WinGUI"));
        Host.Run(1);
        Assert.NotNull(Play.Active("WinGUI"));
        Host.Run(3);
        Assert.Equal(100, PlayerPrefs.GetInt("Coins"));

        // Restart keeps the coins; losing the player and both friends shows the lose panel and
        // pays nothing.
        Play.Restart("Game_0");
        Play.Player.Damage(1000);
        foreach (Tank t in Play.Side(true)) t.Damage(1000);
        Host.Run(3.5f);
        Assert.NotNull(Play.Active("LoseGUI"));
        Assert.Equal(100, PlayerPrefs.GetInt("Coins"));
    }

    [Fact]
    public void EscapePausesAndResumesAndThePanelsLeave()
    {
        Play.Start("Game_0");
        Commands.Key(KeyCode.Escape);
        Assert.Equal(Game.GameState.Pause, Game.Instance.state);
        Assert.Equal(0, Time.timeScale);
        Assert.NotNull(Play.Active("PauseGUI"));
        Vector3 enemy = Play.Side(false)[0].transform.position;
        Host.Run(1);
        Assert.Equal(enemy, Play.Side(false)[0].transform.position);
        Commands.Key(KeyCode.Escape);
        Assert.Equal(1, Time.timeScale);
        Commands.Click("Pause");
        Commands.Click("Restart");
        Host.Frame();
        Assert.Equal(2, Play.Count("scene: Game_0"));
        Commands.Click("Pause");
        Commands.Click("NextMap");
        Assert.Equal("Loading", Application.loadedLevelName);
        Play.Restart("Game_0");
        Commands.Click("Pause");
        Commands.Click("Menu");
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void CameraFollowsTurnsOnADragOutsideTheStickAndZoomCycles()
    {
        Play.Start("Game_0");
        TankCam cam = TankCam.Instance;
        Commands.Stick(0, 1);
        Host.Run(3);
        Assert.True(Vector3.Distance(cam.transform.position, Play.Player.body.pov_01.position) < 3);
        // Touch 5 starts at (200, 200), inside the stick area, so its 300-pixel drag must leave
        // the camera heading at 0.
        Input.SetTouch(5, new Vector2(200, 200));
        Host.Frame();
        Input.SetTouch(5, new Vector2(500, 200));
        Host.Frame();
        Input.ReleaseTouch(5);
        Host.Frame();
        Assert.Equal(0, cam.transform.eulerAngles.y, 1);
        Commands.Drag(-200, 0);
        Assert.InRange(cam.transform.eulerAngles.y, 300, 350);
        float[] fields = new float[4];
        for (int i = 0; i < 4; i++)
        {
            // Reading each field of view before its click gives the cycle 60, 45, 20, 60.
            fields[i] = cam.cam.fieldOfView;
            Commands.Click("Zoom");
        }
        Assert.Equal(new float[] { 60, 45, 20, 60 }, fields);
    }

    [Fact]
    public void AWatchedAdRefillsThePlayersHealth()
    {
        Play.Start("Game_0");
        Tank player = Play.Player;
        player.Damage(60);
        // A frame lets the refill button appear; its rewardedVideo ad, reported watched by the
        // stub, restores full health and a full bar.
        Host.Frame();
        Commands.Click("AddHealth");
        Assert.Equal(player.maxHealth, player.health);
        Assert.Equal(1, Game.Instance.playerHealthBar.fillAmount);
        Assert.Null(Play.Active("AddHealth"));
        Assert.Equal(1, Play.Count("ad: rewardedVideo"));
    }

    [Fact]
    public void DrivingIntoPropsBreaksThemAndATriggerPropSlowsTheTank()
    {
        Play.Start("Game_0");
        Tank player = Play.Player;
        // From (8, 0, 9), driving along +z, the tank breaks the crate within a second with one
        // thud.
        player.transform.position = new Vector3(8, 0, 9);
        Commands.Stick(0, 1);
        Host.Run(1);
        Assert.Null(Play.Active("Crate"));
        Assert.Equal(1, Play.Count("sound: thud"));

        // From (-5, 0, 6), still under the earlier forward stick, the tank runs through the barrel
        // within 50 frames and is slowed to speed 4.
        player.transform.position = new Vector3(-5, 0, 6);
        Rigidbody body = player.GetComponent<Rigidbody>();
        for (int i = 0; i < 50 && Play.Active("Barrel") != null; i++) Host.Frame();
        Assert.Null(Play.Active("Barrel"));
        Assert.Equal(4, body.velocity.magnitude, 2);
    }

    [Fact]
    public void TheRefillButtonPulsesAndTimerFormatsTimes()
    {
        Play.Start("Game_0");
        Play.Player.Damage(60);
        Image button = Play.Active("AddHealth").GetComponent<Image>();
        Vector2 size = button.rectTransform.sizeDelta;
        Host.Run(0.1f);
        Assert.NotEqual(size.x, button.rectTransform.sizeDelta.x);
        Game.Instance.addHealthButtonTweener.Enabled = false;
        Assert.Equal(size.x, button.rectTransform.sizeDelta.x);

        Timer timer = new Timer();
        timer.Add(125.9f);
        // 125.9 seconds shows as 02 : 05 with the fraction dropped, while the static form rounds
        // 59.6 to 01 : 00.
        Assert.Equal("02 : 05", timer.ToString());
        Assert.Equal("01 : 00", Timer.ToString(59.6f));
    }
}
