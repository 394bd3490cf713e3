/*
 * Stretches the object's height in steps, clamping the level to 0 through 2 and setting the y
 * scale to the height read at Start plus one _stretchStep share of it per level.
 */
using UnityEngine;

public class StretchablePlayer : MonoBehaviour
{
    private const int MaxStretchLevel = 2;
    [SerializeField] private float _stretchStep = 0.5f;
    private int _stretchLevel;
    private float _spawnedHeight;

    void Start()
    {
        _stretchLevel = 0;
        _spawnedHeight = transform.localScale.y;
    }

    public int StretchUp()
    {
        return Stretch(_stretchLevel + 1);
    }

    public int StretchDown()
    {
        return Stretch(_stretchLevel - 1);
    }

    private int Stretch(int level)
    {
        _stretchLevel = Mathf.Clamp(level, 0, MaxStretchLevel);
        Vector3 scale = transform.localScale;
        // With the default step 0.5 and a start height of 1, levels 0, 1 and 2 give 1, 1.5 and 2.
        scale.y = _spawnedHeight + _spawnedHeight * _stretchStep * _stretchLevel;
        transform.localScale = scale;
        return _stretchLevel;
    }
}
