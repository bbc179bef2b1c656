/*
 * Builds every scene and resource the scripts load, entirely in code, and registers the builders
 * with Host by name. Host runs a builder when its scene loads, with building set, so the builders
 * can create objects and wire component fields to one another before any Awake runs. Small helpers
 * create plain objects, full-screen UI elements, buttons, texts, fill bars, colliders and effect
 * prefabs. The three game scenes share one builder, and it builds a tank type's chassis, turret
 * and gun as prefabs through Host.MakePrefab, so they stay out of the scene and no calls reach
 * them until they are cloned.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;

/// <summary>
/// The scenes and resources that the scripts expect, built in code with the objects and inspector
/// values that Unity's scene files would hold. Art is left blank.
/// </summary>
public static class Scenes
{
    /// <summary>The Loading scene's inspector value.</summary>
    public static bool waitTapIfEnd = false;

    /// <summary>
    /// Hangar prices indexed by tank number: tank 0 costs nothing, tank 2 costs 800.
    /// </summary>
    static readonly int[] tankPrices = { 0, 500, 800 };

    public static void Register()
    {
        Host.RegisterScene("StartMenu", StartMenu);
        Host.RegisterScene("MainMenu", MainMenu);
        Host.RegisterScene("Loading", Loading);
        // Game_0, Game_1 and Game_2 all map to the same builder, so every map is the same field.
        for (int i = 0; i < 3; i++) Host.RegisterScene("Game_" + i, Game);
        // Resources are factories that run on demand. UISounds comes back with its AudioSource
        // already assigned, so the script does not need to look it up.
        Resources.Register("UISounds", () =>
        {
            GameObject go = new GameObject("UISounds");
            go.AddComponent<UISounds>().audioSource = go.AddComponent<AudioSource>();
            return go;
        });
        foreach (string clip in new[] { "click", "shoot", "metal_hit", "impact", "thud" })
        {
            // Each lambda captures its own clip name, so "Sounds/shoot" creates a clip named
            // shoot.
            string name = clip;
            Resources.Register("Sounds/" + name, () => Clip(name));
        }
    }

    /// <summary>
    /// 22050 samples at 44100 Hz on one channel is half a second of audio. No sample data is set,
    /// so the clip only carries its name and length.
    /// </summary>
    static AudioClip Clip(string name) { return AudioClip.Create(name, 22050, 1, 44100, false); }

    /// <summary>
    /// The position is local to the parent, or in world space when there is no parent. The layer is
    /// set here because shooting and collision code selects objects by ShootableLayers.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, Vector3 position = default(Vector3), int layer = 0)
    {
        GameObject go = new GameObject(name);
        go.layer = layer;
        go.transform.parent = parent;
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>
    /// Every UI element is sized to the whole screen, since layout plays no part here. Elements are
    /// found by name, and Commands.Click finds buttons the same way.
    /// </summary>
    static RectTransform Ui(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.parent = parent;
        RectTransform rt = (RectTransform)go.transform;
        rt.sizeDelta = new Vector2(Screen.width, Screen.height);
        return rt;
    }

    /// <summary>
    /// The Image gives the button a graphic. The listener is optional, because some buttons, such
    /// as Shoot, are read by a script instead of wired to a method.
    /// </summary>
    static Button Btn(string name, Transform parent, UnityAction onClick = null)
    {
        RectTransform rt = Ui(name, parent);
        rt.gameObject.AddComponent<Image>();
        Button b = rt.gameObject.AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    static Text Txt(string name, Transform parent, string text = "")
    {
        Text t = Ui(name, parent).gameObject.AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// A Filled image is what Commands.Show reports as a bar, with its starting fill.
    /// </summary>
    static Image Bar(string name, Transform parent, float fill)
    {
        Image i = Ui(name, parent).gameObject.AddComponent<Image>();
        i.type = Image.Type.Filled;
        i.fillAmount = fill;
        return i;
    }

    /// <summary>
    /// Reaches fields that can't be assigned from outside the class. A field name missing on the
    /// runtime type makes GetField return null and SetValue throw. Private fields declared in a
    /// base class are not found.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    static void StartMenu()
    {
        StartMenuScript menu = Obj("StartMenu").AddComponent<StartMenuScript>();
        RectTransform canvas = Ui("Canvas");
        // The menu's handler methods become the buttons' UnityAction listeners, so clicking
        // "Start" calls OnStartButtonClick.
        menu.startButton = Btn("Start", canvas, menu.OnStartButtonClick);
        menu.exitButton = Btn("Exit", canvas, menu.OnExitButtonClick);
    }

    static void MainMenu()
    {
        Obj("Main Camera", null, new Vector3(0, 3, -12)).AddComponent<Camera>();
        GameObject go = Obj("MainMenu");
        MainMenu menu = go.AddComponent<MainMenu>();
        Hangar hangar = go.AddComponent<Hangar>();
        // playOnAwake is false, so the looping menu music plays only when a script calls Play.
        menu.audioSource = go.AddComponent<AudioSource>();
        menu.audioSource.clip = Clip("menu_music");
        menu.audioSource.loop = true;
        menu.audioSource.playOnAwake = false;

        RectTransform canvas = Ui("Canvas");
        menu.soundButtonOn = Btn("SoundOn", canvas, menu.OnSoundOnButton).gameObject;
        menu.soundButtonOff = Btn("SoundOff", canvas, menu.OnSoundOffButton).gameObject;
        menu.musicButtonOn = Btn("MusicOn", canvas, menu.OnMusicOnButton).gameObject;
        menu.musicButtonOff = Btn("MusicOff", canvas, menu.OnMusicOffButton).gameObject;
        // rectTransformOf is the extension method defined below. It gives the arrow buttons as
        // RectTransforms.
        hangar.prevTankButton = Btn("PrevTank", canvas, hangar.PrevTank).rectTransformOf();
        hangar.nextTankButton = Btn("NextTank", canvas, hangar.NextTank).rectTransformOf();
        hangar.coinsText = Txt("Coins", canvas);
        Btn("AddCoins", canvas, hangar.OnAddCoinsButton);
        hangar.playButton = Btn("Fight", canvas, hangar.OnFightButton).gameObject;
        Btn("Quit", canvas, hangar.OnQuitButton);

        // BuyTank and TankPrice are children of NotOwned only, so setting that container inactive
        // hides them together.
        hangar.buyedTankContainer = Ui("Owned", canvas).gameObject;
        hangar.notBuyedTankContainer = Ui("NotOwned", canvas).gameObject;
        Btn("BuyTank", hangar.notBuyedTankContainer.transform, hangar.OnBuyTank);
        hangar.tankPriceString = Txt("TankPrice", hangar.notBuyedTankContainer.transform);

        // The upgrade rows' buttons and price texts are not stored in hangar fields. They exist
        // only to be clicked by name.
        RectTransform details = Ui("UpgradeDetails", canvas);
        RectTransform gunRow = Ui("GunRow", details);
        Btn("BuyGun", gunRow, hangar.OnBuyGun);
        Txt("GunPrice", gunRow);
        RectTransform shieldRow = Ui("ShieldRow", details);
        Btn("BuyShield", shieldRow, hangar.OnBuyShield);
        Txt("ShieldPrice", shieldRow);
        hangar.tankUpgradeDetails = details.gameObject;

        hangar.camPivot = Obj("CamPivot").transform;
        hangar.tanksList = new List<GameObject>();
        hangar.tanks = new HangarTank[3];
        // Three hangar tanks stand 20 units apart on x. Each has three turrets and three guns,
        // keyed "t{n}_t{k}" and "t{n}_g{k}" and priced 100k + 50n. For example, tank 2's third gun
        // is "t2_g3" at 400.
        for (int n = 0; n < 3; n++)
        {
            GameObject model = Obj("HangarTank" + n, null, new Vector3(20 * n, 0, 0));
            HangarTank tank = model.AddComponent<HangarTank>();
            tank.price = tankPrices[n];
            tank.turrets = new List<HangarThing>();
            tank.guns = new List<HangarThing>();
            for (int k = 1; k <= 3; k++)
            {
                tank.turrets.Add(new HangarThing { playerprefString = "t" + n + "_t" + k, price = 100 * k + 50 * n });
                tank.guns.Add(new HangarThing { playerprefString = "t" + n + "_g" + k, price = 100 * k + 50 * n });
            }
            hangar.tanksList.Add(model);
            hangar.tanks[n] = tank;
        }
    }

    static RectTransform rectTransformOf(this Button b) { return (RectTransform)b.transform; }

    static void Loading()
    {
        Loading loading = Obj("Loading").AddComponent<Loading>();
        RectTransform canvas = Ui("Canvas");
        // The bar starts empty and the tap-to-continue button starts inactive.
        loading.loadingBar = Bar("LoadingBar", canvas, 0);
        loading.message = Txt("Message", canvas, "Loading...");
        loading.button = Btn("TapToContinue", canvas, loading.TapToContinue).gameObject;
        loading.button.SetActive(false);
        // The static value is copied when the scene is built, so it must be set before the Loading
        // scene loads to take effect.
        loading.waitTapIfEnd = waitTapIfEnd;
    }

    /// <summary>Game_0, Game_1 and Game_2: one field with the player at the origin facing +z.</summary>
    static void Game()
    {
        // Box puts the collider's centre at half its height. Moving the centre to -1 makes the
        // 2-unit-thick ground span y from -2 to 0, so its top is at the origin.
        Box(Obj("Ground", null, Vector3.zero, ShootableLayers.StaticEnvironmentLayer), new Vector3(400, 2, 400)).center = new Vector3(0, -1, 0);
        // One 2-second explosion prefab is shared by the crate, the barrel and every tank type.
        GameObject explosion = Effect("Explosion", 2);

        GameObject crate = Obj("Crate", null, new Vector3(8, 0, 15), ShootableLayers.DynamicEnvironmentLayer);
        Box(crate, new Vector3(2, 2, 2));
        DestroyableObject crateProp = crate.AddComponent<DestroyableObject>();
        crateProp.destroingParticle = explosion;
        crateProp.particlePoints = new[] { crate.transform };
        GameObject barrel = Obj("Barrel", null, new Vector3(-5, 0, 12), ShootableLayers.DynamicEnvironmentLayer);
        // The barrel's collider is a trigger, unlike the solid crate, and its DestroyableTrigger
        // gets maxDecreaseImpuls 4000.
        Box(barrel, new Vector3(1, 2, 1)).isTrigger = true;
        DestroyableTrigger barrelProp = barrel.AddComponent<DestroyableTrigger>();
        barrelProp.destroingParticle = explosion;
        barrelProp.particlePoints = new[] { barrel.transform };
        barrelProp.maxDecreaseImpuls = 4000;

        Obj("Battle").AddComponent<Battle>();

        RectTransform root = Ui("Game");
        Game game = root.gameObject.AddComponent<Game>();
        game.audioSource = root.gameObject.AddComponent<AudioSource>();
        game.audioSource.clip = Clip("battle_music");
        game.audioSource.loop = true;
        game.audioSource.playOnAwake = false;

        game.gameGUI = Ui("GameGUI", root).gameObject;
        Transform gui = game.gameGUI.transform;
        game.shootButton = Btn("Shoot", gui);
        game.addHealthButton = Btn("AddHealth", gui);
        game.addHealthButton.gameObject.SetActive(false);
        // The tweener is given the AddHealth button's own Image to animate.
        game.addHealthButtonTweener = game.addHealthButton.gameObject.AddComponent<UITween>();
        game.addHealthButtonTweener.type = UITween.Type.size;
        game.addHealthButtonTweener.sprites = new[] { game.addHealthButton.GetComponent<Image>() };
        game.addHealthButtonTweener.speed = 2;
        Btn("Pause", gui, game.Pause);
        game.playerHealthBar = Bar("HealthBar", gui, 1);
        game.reloadProgressImage = Bar("Reload", gui, 0);
        game.aimTransform = Ui("Aim", gui);
        game.aim = game.aimTransform.gameObject.AddComponent<Image>();
        // AimBounds is a child of Aim, so it moves with the aim transform.
        game.aimBounds = Ui("AimBounds", game.aimTransform).gameObject.AddComponent<Image>();
        game.joystick = Ui("Joystick", gui).gameObject.AddComponent<EasyJoystick>();

        game.pauseGUI = Ui("PauseGUI", root).gameObject;
        Btn("Play", game.pauseGUI.transform, game.Play);
        game.winGUI = Ui("WinGUI", root).gameObject;
        Txt("WinText", game.winGUI.transform, "Victory!");
        game.loseGUI = Ui("LoseGUI", root).gameObject;
        Txt("LoseText", game.loseGUI.transform, "Defeat");
        // The pause, win and lose panels each get their own Restart, NextMap and Menu buttons, so
        // each panel has three buttons with the same three names.
        foreach (GameObject panel in new[] { game.pauseGUI, game.winGUI, game.loseGUI })
        {
            Btn("Restart", panel.transform, game.Restart);
            Btn("NextMap", panel.transform, game.NextMap);
            Btn("Menu", panel.transform, game.LoadMenu);
        }
        foreach (GameObject panel in new[] { game.gameGUI, game.pauseGUI, game.winGUI, game.loseGUI }) panel.SetActive(false);

        game.tankLabelsContainer = Ui("TankLabels", root);
        // The label is built as a free root object and then made a prefab, which takes it out of
        // the scene. Only clones of it are ever shown.
        RectTransform label = Ui("TankLabel");
        TankLabel tankLabel = label.gameObject.AddComponent<TankLabel>();
        tankLabel.tform = label;
        tankLabel.image = label.gameObject.AddComponent<Image>();
        game.tankLabelPref = Host.MakePrefab(label.gameObject);

        GameObject rig = Obj("CameraRig");
        TankCam cam = rig.AddComponent<TankCam>();
        cam.camScript = rig.AddComponent<ProtectCameraFromWallClip>();
        // The rig is nested CameraRig, Pivot, Camera. The three zooms go from pivot height 2,
        // distance 9 and field of view 60 down to 0.5, 0.5 and 20.
        cam.cam = Obj("Camera", Obj("Pivot", rig.transform).transform).AddComponent<Camera>();
        cam.zooms = new[] { Zoom(2, 9, 60), Zoom(1, 4, 45), Zoom(0.5f, 0.5f, 20) };
        // These two fields are set through reflection, after the builder has created the rig.
        Set(cam, "m_TurnSmoothing", 0f);
        Set(cam, "m_MoveSpeed", 5f);
        // The zoom button lives in the game GUI but calls the camera rig's Zoom.
        Btn("Zoom", gui, cam.Zoom);

        TankFactory factory = Obj("TankFactory").AddComponent<TankFactory>();
        factory.tankDetails = new[] { Tank(0, explosion), Tank(1, explosion), Tank(2, explosion) };
        factory.enemyPoints = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            // Enemy spawn points sit at x = -20, 0 and 20 at z = 80, turned 180 degrees to face -z
            // toward the player at the origin. The friend points are 12 units to either side of
            // the player.
            factory.enemyPoints[i] = Obj("EnemyPoint" + i, null, new Vector3(20 * i - 20, 0, 80)).transform;
            factory.enemyPoints[i].rotation = Quaternion.Euler(0, 180, 0);
        }
        factory.frendPoints = new[] { Obj("FriendPoint0", null, new Vector3(-12, 0, 0)).transform, Obj("FriendPoint1", null, new Vector3(12, 0, 0)).transform };
    }

    static ZoomStats Zoom(float pivotHeight, float camDistance, float fieldOfView)
    {
        // Every zoom level uses the same relativeMouseSencity of 100. Only height, distance and
        // field of view change between levels.
        return new ZoomStats { relativeMouseSencity = 100, pivotHeight = pivotHeight, camDistance = camDistance, fildOfView = fieldOfView };
    }

    static BoxCollider Box(GameObject go, Vector3 size)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        // The box rests on the object's origin instead of centring on it. A size of 2 in y gives a
        // centre of 1, so the box spans y from 0 to 2.
        box.center = new Vector3(0, size.y / 2, 0);
        return box;
    }

    static GameObject Effect(string name, float life)
    {
        GameObject go = new GameObject(name);
        // Explosion, smoke and hit effects are all this one kind of object, which differs only in
        // lifeTimer.
        go.AddComponent<Explosion>().lifeTimer = life;
        return Host.MakePrefab(go);
    }

    /// <summary>An armour box on the armour layer; its texture's red (blue for a shield) channel sets the thickness.</summary>
    static ArmCollider Armour(string name, Transform parent, Vector3 position, Vector3 size, ArmCollider.ArmType type, float channel)
    {
        GameObject go = Obj(name, parent, position, ShootableLayers.TankArmorLayer);
        ArmCollider arm = go.AddComponent<ArmCollider>();
        arm.collider = Box(go, size);
        arm.type = type;
        Texture2D texture = new Texture2D(1, 1);
        // The 1x1 texture holds a single colour. For example, channel 0.3 on plain armour gives
        // (0.3, 0, 0), and on a shield it gives (0, 0, 0.3).
        texture.SetPixel(0, 0, type == ArmCollider.ArmType.Shield ? new Color(0, 0, channel) : new Color(channel, 0, 0));
        go.AddComponent<MeshRenderer>().material = new Material { mainTexture = texture };
        return arm;
    }

    /// <summary>Hangar tank n: its chassis, turret and gun prefabs; later tanks are tougher and hit harder.</summary>
    static TankDetails Tank(int n, GameObject explosion)
    {
        GameObject chassis = Obj("Chassis", null, Vector3.zero, ShootableLayers.TankLayer);
        Box(chassis, new Vector3(3, 1.5f, 5));
        ChassisBody body = chassis.AddComponent<ChassisBody>();
        TankChassis drive = chassis.AddComponent<TankChassis>();
        drive.rb = chassis.AddComponent<Rigidbody>();
        drive.rb.mass = 1000;
        drive.speed = 8;
        drive.angularSpeed = 40;
        body.chassis = drive;
        // Health rises by 25 per tank type: 100, 125 and 150 for tanks 0, 1 and 2.
        body.health = 100 + 25 * n;
        // The hull armour fills the whole chassis box, from z = -2.5 to 2.5. The thinner shield
        // screen is centred at z = 2.7 and 0.2 deep, so it spans 2.6 to 2.8, just in front of the
        // hull.
        body.arms = new[]
        {
            Armour("Hull", chassis.transform, Vector3.zero, new Vector3(3, 1.5f, 5), ArmCollider.ArmType.None, 0.3f),
            Armour("Screen", chassis.transform, new Vector3(0, 0, 2.7f), new Vector3(3, 1.5f, 0.2f), ArmCollider.ArmType.Shield, 0.1f),
        };
        body.turretTForm = Obj("TurretPoint", chassis.transform, new Vector3(0, 1.5f, 0)).transform;
        // Both point-of-view fields share one transform, so either view looks from the same spot.
        body.pov_00 = body.pov_01 = Obj("Pov", chassis.transform, new Vector3(0, 1, 0)).transform;
        body.labelTFormPoint = Obj("LabelPoint", chassis.transform, new Vector3(0, 4, 0)).transform;
        body.explosionPoint = Obj("ExplosionPoint", chassis.transform, new Vector3(0, 1, 0)).transform;
        body.explosionParticlePref = explosion;

        GameObject turretGo = Obj("Turret");
        Turret turret = turretGo.AddComponent<Turret>();
        turret.health = 50;
        turret.arms = new[] { Armour("TurretArmour", turretGo.transform, Vector3.zero, new Vector3(2, 1, 2.5f), ArmCollider.ArmType.None, 0.4f) };
        turret.gunTForm = Obj("GunPoint", turretGo.transform, new Vector3(0, 0.6f, 1.2f)).transform;
        // Both keys of each curve hold the same value, so the curves are flat. The limits are -10
        // and 20 at every key from -180 to 180.
        turret.minVertAngles = new AnimationCurve(new Keyframe(-180, -10), new Keyframe(180, -10));
        turret.maxVertAngles = new AnimationCurve(new Keyframe(-180, 20), new Keyframe(180, 20));

        GameObject gunGo = Obj("Gun");
        Gun gun = gunGo.AddComponent<Gun>();
        // Bullets and muzzle particles share one Muzzle point, 3.5 units ahead of the gun's
        // origin.
        gun.bulletPosition = gun.particlePosition = Obj("Muzzle", gunGo.transform, new Vector3(0, 0, 3.5f)).transform;
        // The reload gets shorter with each tank type: 2.5, 2.25 and 2.0 for tanks 0, 1 and 2.
        gun.reloadTime = 2.5f - 0.25f * n;
        Set(gun, "dispersion", 0.5f);
        gun.smokePref = Effect("Smoke", 0.5f);
        GameObject bullet = new GameObject("Bullet");
        bullet.AddComponent<Bullet>();
        GameObject decal = new GameObject("Decal");
        decal.AddComponent<Decal>();
        decal.AddComponent<MeshFilter>();
        gun.bulletPref = Host.MakePrefab(bullet);
        // Damage rises by 10 and depth by 30 per tank type, so tank 2 has damage 70 and depth 210.
        gun.bulletChars = new BulletCharacteristics
        {
            speed = 300, caliber = 85, damage = 50 + 10 * n, depth = 150 + 30 * n,
            decalPref = Host.MakePrefab(decal), hitParticlePref = Effect("Hit", 0.5f),
        };

        // MakePrefab walks child transforms, so the chassis's armour boxes and marker points
        // become prefabs along with it.
        return new TankDetails
        {
            chassisPref = Host.MakePrefab(chassis),
            turretPrefs = new List<GameObject> { Host.MakePrefab(turretGo) },
            gunPrefs = new List<GameObject> { Host.MakePrefab(gunGo) },
        };
    }
}
