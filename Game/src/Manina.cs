/*
 * Acts as the trigger on one hand of a player body, tracking whether it touches a grabbable
 * surface. It tints the nearest Renderer on itself or its parents: red when free and green on
 * contact, while Player sets yellow during a grab and a dark tone on lock. Entering any other
 * trigger plays one footstep, and any exit re-arms the next one.
 */
using UnityEngine;

public class Manina : MonoBehaviour
{
    public bool IsColliding;

    private bool _tookStep;
    public Player Player;
    private SphereCollider _collider;
    private Rigidbody _rigidbody;
    public Renderer ParentRenderer;

    void Start()
    {
        Player = GetComponentInParent<Player>();
        _collider = GetComponent<SphereCollider>();
        ParentRenderer = GetComponentInParent<Renderer>();
        SetColor(ParentRenderer, Color.red);
        IsColliding = false;
        _tookStep = false;
    }

    public void SetColor(Color color)
    {
        SetColor(ParentRenderer, color);
    }

    private void SetColor(Renderer targetRenderer, Color color)
    {
        var matProperties = new MaterialPropertyBlock();
        // The colour is written through a MaterialPropertyBlock to the "_BaseColor" property, so
        // only this renderer changes, not the shared material.
        matProperties.SetColor("_BaseColor", color);
        targetRenderer.SetPropertyBlock(matProperties);
    }

    private void OnTriggerEnter(Collider other)
    {

        // The tag Afferrabile marks grabbable objects; touching one returns early, so it plays no
        // footstep.
        if (other.tag == "Afferrabile")
        {
            IsColliding = true;
            SetColor(ParentRenderer, Color.green);
            return;
        }

        if (_tookStep) return;

        AudioController.instance.PlayFootstep();
        _tookStep = true;
    }

    private void OnTriggerExit(Collider other)
    {
        // Any exit re-arms the footstep, not only the exit from the trigger that played it.
        if (_tookStep)
            _tookStep = false;

        if (other.tag == "Afferrabile")
        {
            IsColliding = false;
            SetColor(ParentRenderer, Color.red);
        }
    }
}
