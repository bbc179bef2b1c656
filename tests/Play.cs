/*
 * Boots a scene the way example/ does, then finds live objects and fires shells for the tests.
 * Start resets Host, points PlayerPrefs at a temp file, reloads it and, when fresh, wipes it; it
 * then clears the static Sounds instance, seeds Random, registers the scenes, loads one and runs
 * two frames. The lookup helpers only search objects that exist at the time of the call, so they
 * are meant for use after Start. Parallel test runs are turned off because all of this is shared
 * static state.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the program's scenes as example/ does and plays them with its commands.</summary>
static class Play
{
    /// <summary>A new start of the game in the given scene; fresh forgets every saved setting.</summary>
    public static void Start(string scene, bool fresh = true, int seed = 1)
    {
        Host.Reset();
        Host.echo = false;
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "tankgame-tests-prefs.txt");
        PlayerPrefs.Reload();
        if (fresh) PlayerPrefs.DeleteAll();
        // Clears the private static Sounds.Instance so that no instance from an earlier test
        // carries into this one.
        typeof(Sounds).GetField("Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // A fixed seed gives the same random values on every run with the same seed.
        Random.InitState(seed);
        Scenes.waitTapIfEnd = false;
        Scenes.Register();
        SceneManager.LoadScene(scene);
        Host.Frame();
        Host.Frame();
    }

    public static void Restart(string scene) { Start(scene, false); }

    /// <summary>
    /// Single throws unless exactly one object of type T is found.
    /// </summary>
    public static T One<T>() where T : Object { return Object.FindObjectsOfType<T>().Single(); }

    public static GameObject Active(string name)
    {
        // Returns null when no object has that name.
        return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
    }

    /// <summary>
    /// Counts only log lines that equal the given text exactly.
    /// </summary>
    public static int Count(string line) { return Host.log.Count(l => l == line); }

    public static Tank Player { get { return One<PlayerTank>().tank; } }

    public static Tank[] Side(bool friend)
    {
        return Object.FindObjectsOfType<EnemyTankAI>().Where(a => a.isFriend == friend).Select(a => a.tank).ToArray();
    }

    public static T Get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    /// <summary>Sets the thickness channel of an armour box (red, or blue for a shield).</summary>
    public static void Armour(ArmCollider arm, float channel)
    {
        Texture2D texture = (Texture2D)arm.GetComponent<Renderer>().material.mainTexture;
        texture.SetPixel(0, 0, arm.type == ArmCollider.ArmType.Shield ? new Color(0, 0, channel) : new Color(channel, 0, 0));
    }

    /// <summary>Fires a shell of the player's gun from one point to another.</summary>
    public static Bullet Fire(Vector3 from, Vector3 to, int depth, int damage = 100)
    {
        Gun gun = Player.turret.gun;
        GameObject shell = Object.Instantiate(gun.bulletPref, from, Quaternion.LookRotation(to - from, Vector3.up));
        // Speed is fixed at 300; only the decal and hit-particle prefabs come from the gun.
        BulletCharacteristics chars = new BulletCharacteristics
        {
            speed = 300, damage = damage, depth = depth,
            decalPref = gun.bulletChars.decalPref, hitParticlePref = gun.bulletChars.hitParticlePref,
        };
        Bullet bullet = shell.GetComponent<Bullet>();
        bullet.StartFlying(from, to, chars);
        return bullet;
    }
}
