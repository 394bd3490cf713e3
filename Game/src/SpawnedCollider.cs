using UnityEngine;

public class SpawnedCollider : MonoBehaviour
{
    public bool IsCovered;
    // Start is called before the first frame update
    void Start()
    {
        IsCovered = false;
    }


    /// <summary>
    /// Only "Player"-tagged colliders count. Any one of them leaving clears the flag, even if
    /// another is still inside.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            this.IsCovered = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            this.IsCovered = false;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

}
