/*
 * Base for chassis behaviours that take vertical and horizontal input through ExternalInput, with
 * linear and angular speed settings.
 */
using UnityEngine;

public abstract class AbstractChassis : MonoBehaviour
{
    public float speed;
	public float angularSpeed;
	
    public abstract void ExternalInput(float vert, float hor);
}
