using UnityEngine;

public class ObjectShake : MonoBehaviour
{
    private Vector2 startingPos;
    public float speed = 1;
    public float amount = 1;

    void Awake()
    {
        startingPos.x = transform.localScale.x;
        startingPos.y = transform.localScale.y;
    }

    void Update()
    {
        Vector3 tempPos = gameObject.transform.localScale;
        tempPos.x = startingPos.x + Mathf.Sin(Time.time * speed) * amount;
        tempPos.y = startingPos.y + Mathf.Sin(Time.time * speed) * amount;
        transform.localScale = tempPos;
    }
}
