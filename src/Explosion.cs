/*
 * Removes its object once lifeTimer, counted down in physics steps, reaches zero.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    public float lifeTimer;
    // Use this for initialization
    void Start()
    {

    }

    void FixedUpdate()
    {
        if (lifeTimer > 0)
        {
            lifeTimer -= Time.fixedDeltaTime;
        }
        else
        {
            Destroy(gameObject);
        }

    }
}
