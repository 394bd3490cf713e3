/*
 * Pulses the object's x and y scale around their values at Awake by sin(time × speed) × amount,
 * leaving z alone. With a scale of 1 and an amount of 0.1, it swings between 0.9 and 1.1 every 2π
 * / speed seconds.
 */
using UnityEngine;

public class ObjectShake : MonoBehaviour
{
    private Vector2 startingScale;
    public float speed = 1;
    public float amount = 1;

    void Awake()
    {
        startingScale.x = transform.localScale.x;
        startingScale.y = transform.localScale.y;
    }

    void Update()
    {
        Vector3 tempScale = gameObject.transform.localScale;
        tempScale.x = startingScale.x + Mathf.Sin(Time.time * speed) * amount;
        tempScale.y = startingScale.y + Mathf.Sin(Time.time * speed) * amount;
        transform.localScale = tempScale;
    }
}
