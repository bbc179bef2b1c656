using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One assembled tank: TankFactory adds it to each chassis and fills in body, turret and health.
/// Damage reports through OnDamage, and the first time health reaches 0 through OnDestroying.
/// </summary>
public class Tank : MonoBehaviour
{
    public delegate void HPDelegate();

    public ChassisBody body;
    public Turret turret;

    public int health;
    public int maxHealth;

    public TankLabel tankLabel;

    public HPDelegate OnDamage;
    public HPDelegate OnDestroying;

    public bool Destroyed;

    private List<Decal> decals = new List<Decal>();

    void Start()
    {
        if (tankLabel != null)
        {
            tankLabel.target = body.labelTFormPoint;
        }
    }

    public void Move(float vert, float hor)
    {
        body.chassis.ExternalInput(vert, hor);
    }

    public void Damage(int damage)
    {
        health -= damage;
        if (OnDamage != null)
        {
            OnDamage();
        }

        if (health <= 0 && !Destroyed)
        {
            Destroyed = true;
            if (OnDestroying != null)
            {
                OnDestroying();
            }
            Instantiate(body.explosionParticlePref, body.explosionPoint.position, body.explosionPoint.rotation);
            if (tankLabel != null)
            {
                Destroy(tankLabel.gameObject);
                tankLabel = null;
            }
        }
    }

    /// <summary>
    /// The decal is already parented to the hit armour, so it moves with the tank.
    /// </summary>
    public void AddDecal(Decal decal)
    {
        decals.Add(decal);
    }
}
