/*
 * Moves a projectile along its forward axis each frame and raycasts the segment it sweeps against
 * the shootable layers, handling hits nearest first. StartFlying must be called before it moves. A
 * 10-second timer removes it, and setting the timer to 9.7 after an impact leaves 0.3 seconds
 * before removal. On armour, thickness is read from the hit texture's pixel colour and adjusted
 * for the impact angle, then compared with the penetration depth. The bullet then ricochets,
 * stops, passes through a shield with reduced depth, or damages the tank.
 */
using UnityEngine;

public class Bullet : MonoBehaviour 
{
	private float timer;
	
	private bool started;
	
	public BulletCharacteristics characteristics;
		
	private Vector3 startPos, endPos;
	
	public float angle;

	private Vector3 lastPos;

	private bool boom;

	public void StartFlying(Vector3 _startPos, Vector3 _endPos, BulletCharacteristics _characteristics)
	{
		startPos = _startPos;
		endPos = _endPos;
		
		characteristics = _characteristics;
		
		// A separate copy is needed because Solve lowers depth after a shield penetration, which
		// would otherwise change the caller's object.
		characteristics = new BulletCharacteristics();
		characteristics.speed = _characteristics.speed;
		characteristics.caliber = _characteristics.caliber;
		characteristics.damage = _characteristics.damage;
		characteristics.depth = _characteristics.depth;
		characteristics.decalPref = _characteristics.decalPref;
		characteristics.hitParticlePref = _characteristics.hitParticlePref;
		
		// lastPos is the start of the next frame's raycast segment.
		lastPos = _startPos;
		
		started = true;
	}
	
	void Update () 
	{
		timer += Time.deltaTime;
		if(timer > 10f)
		{
			Destroy(gameObject);
			return;
		}
		
		// Solve runs only after StartFlying and stops once boom is set, so the bullet stays at its
		// impact point until the timer removes it.
		if(started && !boom)
		{
			Solve();
		}	
	}
	
	void Solve()
	{
		if(boom)
		{
			
			Destroy(gameObject);
			return;
		}
		
		// Distance covered this frame, e.g. speed 500 at deltaTime 0.02 gives 10 units, which is
		// also the raycast length.
		float dx = characteristics.speed * Time.deltaTime;
		
		Vector3 resultPosition = lastPos + transform.forward * dx;
		
		// RaycastAll returns hits in no fixed order, so they are sorted to handle the nearest first.
		RaycastHit[] hits = Physics.RaycastAll(lastPos, transform.forward, dx, ShootableLayers.LayerMask);
		System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
		
		for(int i = 0; i < hits.Length; i ++)
		{
			// A DestroyableTrigger is destroyed without stopping the bullet; only a
			// DestroyableObject stops it at the hit point.
			if(hits[i].collider.gameObject.layer == ShootableLayers.DynamicEnvironmentLayer)
			{
				DestroyableTrigger dynamicTrigger = hits[i].collider.gameObject.GetComponent<DestroyableTrigger>();
				DestroyableObject dynamicTarget = hits[i].collider.gameObject.GetComponent<DestroyableObject>();
				
				if(dynamicTrigger != null)
				{
					dynamicTrigger.Destroing();
				}
				
				if(dynamicTarget != null)
				{
					dynamicTarget.Destroing();

					boom = true;
					// Update reaches the 10-second limit 0.3 seconds later and destroys the
					// bullet.
					timer = 9.7f;		

					resultPosition = hits[i].point;
					break;
				}
			}
			else
				if(hits[i].collider.gameObject.layer == ShootableLayers.StaticEnvironmentLayer)
				{
					boom = true;
					timer = 9.7f;

					resultPosition = hits[i].point;
					break;
					
				} else
					if(hits[i].collider.gameObject.layer == ShootableLayers.TankArmorLayer)
					{	


						resultPosition = hits[i].point;
						

						// textureCoord is only filled in for mesh colliders, and GetPixel needs a
						// readable texture, so armour must meet both conditions.
						Renderer renderer = hits[i].collider.gameObject.GetComponent<Renderer>();
						Texture2D texture2D = renderer.material.mainTexture as Texture2D;
			
						Vector2 pixelUV = hits[i].textureCoord;
			
						pixelUV.x *= texture2D.width;
						pixelUV.y *= texture2D.height;

						Color pixelColor = texture2D.GetPixel((int)pixelUV.x, (int)pixelUV.y);
						
						// Angle between the surface normal and the reversed flight direction: 0 is
						// a head-on hit.
						float _angle = Vector3.Angle(hits[i].normal, -transform.forward);
						
						// The ricochet threshold varies randomly between 65 and 75 degrees for
						// each hit.
						bool rickocet = _angle >= 70f + Random.Range(-5f, 5f);

						// The Tank component is looked up on the root object of the hit armour.
						Tank tank = hits[i].collider.gameObject.transform.root.gameObject.GetComponent<Tank>();

						GameObject particle = GameObject.Instantiate(characteristics.hitParticlePref, hits[i].point, Quaternion.identity);

						particle.transform.LookAt(particle.transform.position + hits[i].normal);
						
						//создаем декаль
						GameObject decalObj = GameObject.Instantiate(characteristics.decalPref, hits[i].point, transform.rotation);
						
						Decal script = decalObj.GetComponent<Decal>();

						DecalBuilder.BuildDecalForObject(script, hits[i].collider.gameObject);
						// The decal is built from the hit object's geometry and pushed off the
						// surface by the decal's pushDistance.
						DecalBuilder.Push(script.pushDistance);
						
						// Build Mesh from triangles
						Mesh mesh = DecalBuilder.CreateMesh();
						
						// Assign newly created mesh to the decal's MeshFilter                
						MeshFilter filter = script.GetComponent<MeshFilter>();
						if (mesh != null)
						{
							mesh.name = "DecalMesh";
							filter.mesh = mesh;
						}
						
						// The decal is parented to the hit part so that it moves with the tank.
						decalObj.transform.parent = hits[i].collider.gameObject.transform;

						tank.AddDecal(script);

						// On a ricochet, boom stays false, so the bullet keeps flying from the hit
						// point in the reflected direction on the next frame.
						if(rickocet)
						{
							tank.Damage(0);

							// Mirror reflection d - 2(d·n)n of the flight direction about the
							// surface normal.
							Vector3 reflection = transform.forward - 2 * Vector3.Dot(transform.forward, hits[i].normal) * hits[i].normal;
							transform.LookAt(transform.position + reflection);

							if(Sounds.SoundEnabled)
							{
								CreateAudioSource("hitSound", 60f, 1.0f, Resources.Load<AudioClip>("Sounds/metal_hit"), false, true, true);
							}

							break;
						}

						ArmCollider armCollider = hits[i].collider.gameObject.GetComponent<ArmCollider>();

						float finalArmThickness = 300;

						// Shields store thickness in the blue channel and other parts in the red
						// channel, each scaled to 0–300; e.g. red 0.5 gives 150.
						if(armCollider.type == ArmCollider.ArmType.Shield)
						{
							finalArmThickness = pixelColor.b * 300f;
						}
						else
						{
							finalArmThickness = pixelColor.r * 300f;
						}


						// Angled armour is thicker along the line of flight: 150 at 60 degrees
						// gives 300. The angle is below the ricochet threshold here, so the cosine
						// stays positive.
						float resultArmor = finalArmThickness/Mathf.Cos(_angle*Mathf.Deg2Rad);

						// Depth not greater than the effective armour stops the bullet without
						// damage.
						if(characteristics.depth <= resultArmor)
						{
							tank.Damage(0);
							if(Sounds.SoundEnabled)
							{
								CreateAudioSource("hitSound", 60f, 1.0f, Resources.Load<AudioClip>("Sounds/metal_hit"), false, true, true);
							}

							boom = true;
							timer = 9.7f;	
							break;
						}
						else
						{
							//если броня пробита - бьем дальше
							if(armCollider.type == ArmCollider.ArmType.Shield)
							{
								if(Sounds.SoundEnabled)
								{
									CreateAudioSource("hitSound", 60f, 1.0f, Resources.Load<AudioClip>("Sounds/metal_hit"), false, true, true);
								}

								tank.Damage(0);

								// After a shield is penetrated, the loop moves on to the next hit
								// with reduced depth, e.g. 400 - 150 leaves 250.
								characteristics.depth -= Mathf.RoundToInt(resultArmor);
							}
							else
							{
								if(Sounds.SoundEnabled)
								{
									CreateAudioSource("hitSound", 60f, 1.0f, Resources.Load<AudioClip>("Sounds/impact"), false, true, true);	
								}

								// Damage is randomised to 75–125 %, so a damage value of 100 deals
								// 75 to 125.
								tank.Damage(Mathf.RoundToInt(characteristics.damage * Random.Range(0.75f, 1.25f)));	

								boom = true;
								timer = 9.7f;	
								break;
							}
						}

						
					}

		}
		// The bullet moves to the end of its segment, or to the last impact point set in the loop.
		transform.position = resultPosition;
		lastPos =resultPosition;
	}
	
	/// <summary>
	/// The sound object is created unparented at the bullet's position so the sound outlives the
	/// bullet. It is fully 3D and removed after the clip's length when requested.
	/// </summary>
	public AudioSource CreateAudioSource(string audioName, float minDistance, float volume, AudioClip audioClip, bool loop, bool playNow, bool destroyAfterFinished)
	{
		GameObject newAudio = new GameObject(audioName);
		newAudio.transform.position = transform.position;
		newAudio.transform.rotation = transform.rotation;
		newAudio.transform.parent = null;

		newAudio.AddComponent<AudioSource>();
		newAudio.GetComponent<AudioSource>().minDistance = minDistance;
		newAudio.GetComponent<AudioSource>().volume = volume;
		newAudio.GetComponent<AudioSource>().clip = audioClip;
		newAudio.GetComponent<AudioSource>().loop = loop;

		newAudio.GetComponent<AudioSource>().spatialBlend = 1;

		if(playNow)
		{
			newAudio.GetComponent<AudioSource>().Play();
		}
		
		if(destroyAfterFinished)
		{
			GameObject.Destroy(newAudio, audioClip.length);
		}
		
		return newAudio.GetComponent<AudioSource>();
	}
}


[System.Serializable]
public class BulletCharacteristics
{
	public float speed;
	public float caliber;
	public int damage;
	/// <summary>
	/// Penetration depth, measured in the same units as the 0–300 armour thickness and reduced by
	/// each shield it passes through.
	/// </summary>
	public int depth;

	public GameObject decalPref;
	public GameObject hitParticlePref;
}
