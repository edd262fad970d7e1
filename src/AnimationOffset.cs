/*
 * Starts the default clip at startTime and plays it at speed, so copies of one animated object
 * need not move in step.
 */
using UnityEngine;

public class AnimationOffset : MonoBehaviour
{
    public float startTime;
    public float speed = 1;

    private void Start()
    {
        GetComponent<Animation>()[GetComponent<Animation>().clip.name].time = startTime;
        GetComponent<Animation>()[GetComponent<Animation>().clip.name].speed = speed;
    }
}
