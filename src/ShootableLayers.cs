/*
 * Fixed layer indices used for bullet hit handling, plus a raycast mask of the static environment,
 * dynamic environment and tank armour layers that is built on first read.
 */
using UnityEngine;

public class ShootableLayers 
{
	private static int layerMask = 0;
	
	public static int LayerMask
	{
		get
		{
			if(layerMask == 0)
			{
				// Bits 13, 15 and 21 give 8192 + 32768 + 2097152 = 2138112.
				layerMask = 1 << ShootableLayers.StaticEnvironmentLayer | 1 << ShootableLayers.DynamicEnvironmentLayer | 1 << ShootableLayers.TankArmorLayer;
			}
			return layerMask;
		}
	}
	
	public static int TankLayer
	{
		get
		{
			return 20;
		}
	}
	
	public static int TankArmorLayer
	{
		get
		{
			return 21;
		}
	}

	public static int StaticEnvironmentLayer
	{
		get
		{
			return 13;
		}
	}
	
	public static int DynamicEnvironmentLayer
	{
		get
		{
			return 15;
		}
	}
}
