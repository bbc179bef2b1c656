/*
 * Marks an armour collider with its part type and owning tank.
 */
using UnityEngine;

public class ArmCollider : MonoBehaviour 
{
	public Collider collider;
	public ArmType type;
	public enum ArmType
	{
		None,
		Shield,
		Triplex,
		Engine,
		Track
	}
	
	public Tank tank;
}
