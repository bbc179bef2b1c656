/*
 * A breakable object that anything entering its trigger smashes at once, with the same debris and
 * thud handling as DestroyableObject. If the intruder has a Rigidbody, up to maxDecreaseImpuls of
 * that body's momentum is removed while its direction is kept. Breaking through therefore slows a
 * vehicle instead of stopping it.
 */
using UnityEngine;

public class DestroyableTrigger : MonoBehaviour
{
    public GameObject destroingParticle;
    public Transform[] particlePoints;
    /// <summary>
    /// Momentum (mass times speed) taken from the entering body; the remainder is floored at zero.
    /// </summary>
    public float maxDecreaseImpuls;
    // Use this for initialization
    void Start()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        // Unity defers Destroy to the end of the frame, so the slowdown below still runs on this
        // call.
        Destroing();
        if (other.attachedRigidbody != null)
        {
            Rigidbody rb = other.attachedRigidbody;
            
            // Example: mass 2000 and speed 10 give 20000. With maxDecreaseImpuls 5000, 15000
            // remains, so the new speed is 7.5 along the old direction.
            float impuls = rb.mass * rb.velocity.magnitude;
            float newImpuls = impuls - maxDecreaseImpuls;
            if (newImpuls < 0) newImpuls = 0;
            var newSpeed = newImpuls / rb.mass;

            // Normalizing a zero velocity gives zero, so a body at rest stays at rest.
            rb.velocity = rb.velocity.normalized * (newSpeed);

        }
    }

    public void Destroing()
    {
        if (destroingParticle != null)
        {
            foreach (var v in particlePoints)
            {
                Instantiate(destroingParticle, v.position, v.rotation);
            }

            if (Sounds.SoundEnabled)
            {
                // The clip is loaded from a Resources folder each time something breaks.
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
        audio.transform.parent = null;

        audio.AddComponent<AudioSource>();
        audio.GetComponent<AudioSource>().minDistance = minDistance;
        audio.GetComponent<AudioSource>().volume = volume;
        audio.GetComponent<AudioSource>().clip = audioClip;
        audio.GetComponent<AudioSource>().loop = loop;
        audio.GetComponent<AudioSource>().spatialBlend = 1;
        if (playNow)
        {
            audio.GetComponent<AudioSource>().Play();
        }
        if (destroyAfterFinished)
        {
            // Timed to the clip's length, so the clip must not be null when removal is requested.
            Destroy(audio, audioClip.length);
        }
        return audio.GetComponent<AudioSource>();

    }
}
