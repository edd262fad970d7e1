/*
 * Destroys its object time seconds after Start. SoundFX sets pitch in whole percent with the top
 * value excluded: 80 and 120 give 0.80 to 1.19.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
    public float time;

    void Start()
    {
        Destroy(gameObject, time);
    }

    public void SoundFX(byte min, byte max)
    {
        GetComponent<AudioSource>().pitch = Random.Range(min, max) / 100f;
    }
}
