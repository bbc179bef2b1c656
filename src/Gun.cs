/*
 * Models a tank gun's reload and accuracy. Update counts the reload timer down and decays four
 * penalty coefficients, Dispersion multiplies the base spread by those penalties, and Shot fires
 * only once the timer has run out. The penalties are raised from outside through the Add methods,
 * which Turret.LookAtPoint calls with the degrees turned each step. Shot also raises them, setting
 * the turret and gun penalties to their caps. Shot spawns the bullet prefab and gives it a target
 * point scattered around a spot 100 units ahead of the muzzle, so a larger Dispersion widens the
 * scatter.
 */
using UnityEngine;
using UnityEngine.UI;

public class Gun : MonoBehaviour
{
    public Transform bulletPosition;
    public Transform particlePosition;
    [SerializeField]
    private float dispersion;

    /// <summary>
    /// Temporary penalties that are added to 1 in Dispersion; each one is capped in its Add method
    /// and decays toward 0 in Update.
    /// </summary>
    private float addingTurretDispersionKoeff;
    private float addingGunDispersionKoeff;
    private float addingVelocityDispersionKoeff;
    private float addingAngularVelocityDispersionKoeff;

    /// <summary>
    /// Decaying peaks of the speeds passed to the two velocity Add methods; the higher they are,
    /// the higher those methods' caps.
    /// </summary>
    private float velocity;
    private float angularVelocity;

    public float aimingSpeed = 5;

    /// <summary>
    /// The base dispersion is scaled by 1 plus the temporary penalties for turning the turret and
    /// gun, driving and turning the hull.
    /// </summary>
    public float Dispersion { get { return dispersion * (1 + addingTurretDispersionKoeff + addingGunDispersionKoeff + addingVelocityDispersionKoeff + addingAngularVelocityDispersionKoeff);} }
    
    public bool Ready{ get{ return ready; }  }

    public float reloadTime;
    private float timer;
    private bool ready;
    /// <summary>
    /// Because timer counts down from reloadTime, this reads 1 right after a shot and falls to 0
    /// when the gun is ready; for example, reloadTime 4 with 1 second left gives 0.25.
    /// </summary>
    public float ReloadingProgress { get { return Mathf.Clamp01(timer / reloadTime); } }

    public GameObject smokePref;
    public GameObject bulletPref;
    public BulletCharacteristics bulletChars;

    public AudioClip shootSound;
    private AudioSource audioSource;

    void Start ()
    {
        // ready starts false, so the first shot also waits a full reloadTime.
        timer = reloadTime;

        if (Sounds.SoundEnabled)
        {
            // The audio source exists only when sound is enabled, which is why Shot checks it for
            // null.
            audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
            audioSource.loop = false;
            audioSource.volume = 1.0f;
            audioSource.spatialBlend = 1;
            audioSource.minDistance = 60;
            shootSound = Resources.Load<AudioClip>("Sounds/shoot");
            audioSource.clip = shootSound;
        }
    }
	
	void Update ()
    {
        if (!ready)
        {
            timer -= Time.deltaTime;
            // Once set, ready stays true and the timer is left alone until Shot clears it.
            if (timer < 0)
            {
                ready = true;
            }
        }

        if (addingTurretDispersionKoeff > 0)
        {
            // At aimingSpeed 5 this removes 2.5 per second, so the cap of 2 set by Shot clears in
            // 0.8 seconds; the clamp below keeps the value from going negative.
            addingTurretDispersionKoeff -= .5f * Time.deltaTime * aimingSpeed;

            if (addingTurretDispersionKoeff < 0)
            {
                addingTurretDispersionKoeff = 0;
            }
        }

        if (addingGunDispersionKoeff > 0)
        {
            addingGunDispersionKoeff -= .5f * Time.deltaTime * aimingSpeed;
            if (addingGunDispersionKoeff < 0)
            {
                addingGunDispersionKoeff = 0;
            }
        }

        if (addingVelocityDispersionKoeff > 0)
        {
            // Movement penalties decay four times faster than the aiming ones, at 10 per second
            // when aimingSpeed is 5.
            addingVelocityDispersionKoeff -= 2f * Time.deltaTime * aimingSpeed;
            if (addingVelocityDispersionKoeff < 0)
            {
                addingVelocityDispersionKoeff = 0;
            }
        }

        if (velocity > 0)
        {
            velocity -= 2f * Time.deltaTime * aimingSpeed;
            if (velocity < 0)
            {
                velocity = 0;
            }
        }

        if (addingAngularVelocityDispersionKoeff > 0)
        {
            addingAngularVelocityDispersionKoeff -= 2f * Time.deltaTime * aimingSpeed;
            if (addingAngularVelocityDispersionKoeff < 0)
            {
                addingAngularVelocityDispersionKoeff = 0;
            }
        }

        if (angularVelocity > 0)
        {
            angularVelocity -= 2f * Time.deltaTime * aimingSpeed;
            if (angularVelocity < 0)
            {
                angularVelocity = 0;
            }
        }
    }
    
    public void Shot()
    {
        if (ready)
        {
            Vector3 aimPoint = bulletPosition.position + 100.0f * bulletPosition.forward;
            GameObject bullet = Instantiate(bulletPref, bulletPosition.position, bulletPosition.rotation);
            Bullet blt = bullet.GetComponent<Bullet>();
            // The bullet spawns at bulletPosition, so this distance is the 100 units to aimPoint.
            float dis = Vector3.Distance(bullet.transform.position, aimPoint);
            Vector2 rnd = BMT.BoxMullerTransform();
            // Spread grows with distance: Dispersion 2 at 100 units gives delta 2, which is the
            // scale applied to the random offset below.
            float delta = Dispersion * 0.01f * dis;
            Vector2 rndDelta = delta * BMT.BoxMullerTransform();
            // The random offset is laid across the right and up axes of the gun's grandparent
            // transform, in that transform's right-up plane through aimPoint.
            Vector3 rndPoint = aimPoint + rndDelta.x * transform.parent.parent.right + rndDelta.y * transform.parent.parent.up;
            bullet.transform.LookAt(rndPoint);
            blt.StartFlying(bulletPosition.position, rndPoint, bulletChars);
            ready = false;
            timer = reloadTime;

            // Firing sets the turret and gun penalties to their caps, so the next shot starts wide
            // and tightens as Update decays them.
            addingTurretDispersionKoeff = 2f;
            addingGunDispersionKoeff = 1f;

            Instantiate(smokePref, particlePosition.position, particlePosition.rotation);
            if(audioSource != null)
            {
                audioSource.Play();
            }
        }
    }

    public void AddTurretDispersion(float deltaAngle)
    {
        // Adds half a unit per degree turned, capped at 2; a 0.9 degree step adds 0.45.
        addingTurretDispersionKoeff += .5f * deltaAngle;
        if (addingTurretDispersionKoeff > 2f)
        {
            addingTurretDispersionKoeff = 2f;
        }
    }

    public void AddGunDispersion(float deltaAngle)
    {
        // Adds a fifth of a unit per degree of pitch change, capped at 1.
        addingGunDispersionKoeff += .2f * deltaAngle;
        if (addingGunDispersionKoeff > 1f)
        {
            addingGunDispersionKoeff = 1f;
        }
    }

    public void AddVelocityDispersion(float velocityPtime, float _velocity)
    {
        addingVelocityDispersionKoeff += .5f * velocityPtime;
        // The cap grows with the highest recent speed; a speed of 20 raises it from 5 to 6.
        if(_velocity > velocity)
        {
            velocity = _velocity;
        }
        if (addingVelocityDispersionKoeff > 5f + .05f * velocity)
        {
            addingVelocityDispersionKoeff = 5f + .05f * velocity;
        }
    }

    public void AddAngularVelocityDispersion(float velocityPtime, float _velocity)
    {
        addingAngularVelocityDispersionKoeff += .5f * velocityPtime;
        if (_velocity > angularVelocity)
        {
            angularVelocity = _velocity;
        }
        // Follows the same scheme as AddVelocityDispersion, with a slightly steeper cap of 5 plus
        // 0.06 per unit of angular speed.
        if (addingAngularVelocityDispersionKoeff > 5f + .06f * angularVelocity)
        {
            addingAngularVelocityDispersionKoeff = 5f + .06f * angularVelocity;
        }
    }
}
