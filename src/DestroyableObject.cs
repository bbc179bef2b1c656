/*
 * Breaks an object when it is hit hard enough. If a collision's impulse exceeds
 * minDestroingImpuls, Destroing removes the object and spawns the debris prefab at each particle
 * point. With sound on, it also plays a thud from a new, detached object. CreateAudioSource builds
 * that 3D source at this object's pose and can remove it once the clip finishes.
 */
using UnityEngine;

public class DestroyableObject : MonoBehaviour
{
    public GameObject destroingParticle;
    public Transform[] particlePoints;
    /// <summary>
    /// Compared with Collision.impulse magnitude, and the test is strict. For example, 1200 breaks
    /// the object but exactly 1000 does not.
    /// </summary>
    public float minDestroingImpuls = 1000;
    // Use this for initialization
    void Start()
    {

    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.impulse.magnitude > minDestroingImpuls)
        {
            Destroing();
        }
    }

    public void Destroing()
    {
        Destroy(gameObject);
        if (destroingParticle != null)
        {
            foreach (var v in particlePoints)
            {
                Instantiate(destroingParticle, v.position, v.rotation);
            }
            
            if (Sounds.SoundEnabled)
            {
                // The sound sits inside the particle check, so an object with no particle prefab
                // breaks silently.
                CreateAudioSource("crashSound", 60, 1, Resources.Load<AudioClip>("Sounds/thud"), false, true, true);
            }
        }
        Destroy(gameObject);
    }

    public AudioSource CreateAudioSource(string audioName, float minDistance, float volume, AudioClip audioClip,
                                        bool loop, bool playNow, bool destroyAfterFinished)
    {
        GameObject audio = new GameObject(audioName);
        audio.transform.position = transform.position;
        audio.transform.rotation = transform.rotation;
        // Unparented so the sound keeps playing after the object that made it is gone.
        audio.transform.parent = null;

        audio.AddComponent<AudioSource>();
        audio.GetComponent<AudioSource>().minDistance = minDistance;
        audio.GetComponent<AudioSource>().volume = volume;
        audio.GetComponent<AudioSource>().clip = audioClip;
        audio.GetComponent<AudioSource>().loop = loop;
        // A spatialBlend of 1 makes the sound fully 3D, fading with distance beyond minDistance.
        audio.GetComponent<AudioSource>().spatialBlend = 1;
        if (playNow)
        {
            audio.GetComponent<AudioSource>().Play();
        }
        if (destroyAfterFinished)
        {
            // Removal is timed to the clip's length, so audioClip must not be null when this flag
            // is set.
            Destroy(audio, audioClip.length);
        }
        return audio.GetComponent<AudioSource>();

    }

}
