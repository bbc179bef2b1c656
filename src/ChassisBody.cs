/*
 * Holds references and settings for a tank body: its chassis, armour colliders, health, turret
 * mount, pov_00 and pov_01 transforms, label anchor and explosion setup.
 */
using UnityEngine;

public class ChassisBody : MonoBehaviour 
{
	public AbstractChassis chassis;
	public ChassysType chassysType;
	
	public enum ChassysType
	{
		Track,
		Car
	}
	
	public ArmCollider[] arms;
	
	public int health;
	
	public Transform turretTForm;
	
	public Transform pov_00;
	public Transform pov_01;

	public Transform labelTFormPoint;
	
	public Transform explosionPoint;
	public GameObject explosionParticlePref;
}
