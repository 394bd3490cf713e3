/*
 * Drives one player body made of a central sphere rigidbody, a list of hand triggers (Manina) and
 * a face object. When the body is free, horizontal input rolls the sphere with torque. While a
 * hand holds a grabbable surface, input swings the whole body around a point beside that hand and
 * sphere rotation is frozen. Grab and Release also set the partner's CanGrab, so only one of the
 * pair holds at a time. Lock pins the body and strips its colliders, and StretchUp and StretchDown
 * swap face materials using the level StretchablePlayer returns.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Player : MonoBehaviour
{
    public List<Manina> ManineTriggers = new List<Manina>();
    public bool IsLocked;
    public float CentralSphereMaxTorque = 5;
    public float Speed = 0.1f;
    public bool CanGrab = false;
    public float GraceTimeBeforeSwitchingBackToPhysicEngine = .3f;
    bool _isGrabbing;

    [SerializeField] private Renderer _centralSphereRenderer;
    [SerializeField] private Transform _centralSphereTransform;
    [SerializeField] private Rigidbody _centralSphereRigidbody;

    [SerializeField] private Transform _faceTransform;

    [SerializeField] private StretchablePlayer StretchableComponent;
    [SerializeField] private List<Material> _faceMaterials;

    /// <summary>
    /// Every assignment, including the per-frame one in Update, also sets the sphere's
    /// freezeRotation to the new value.
    /// </summary>
    public bool IsGrabbing
    {
        get { return _isGrabbing; }
        set
        {
            _isGrabbing = value;
            UpdatePhisicsState(_isGrabbing);
        }
    }

    /// <summary>
    /// Update sets this rigidbody's constraints while the body is unlocked; Start points it at the
    /// central sphere.
    /// </summary>
    public Rigidbody CurrentPivot;
    /// <summary>
    /// Multiplied by -value and Speed in Move to give the rolling torque, so its direction and size
    /// set the roll.
    /// </summary>
    public Vector3 CentralSphereTorque;
    private void Start()
    {
        IsLocked = false;
        CurrentPivot = _centralSphereRigidbody;
        StretchableComponent = GetComponentInChildren<StretchablePlayer>();
        CanGrab = true;
        IsGrabbing = false;
        CurrentManinaColliding = null;

        // Copies the face's world rotation once, so Update can restore it each frame and keep the
        // face at its starting orientation.
        InitialFaceRotation = new Quaternion(
            _faceTransform.rotation.x,
            _faceTransform.rotation.y,
            _faceTransform.rotation.z,
            _faceTransform.rotation.w);
    }

    public Quaternion InitialFaceRotation;

    public Manina CurrentManinaColliding;

    /// <summary>
    /// Pushes body and face 0.8 along z, switches the face to material index 3 and destroys every
    /// Collider under the body, so its hands stop triggering; Update then freezes the sphere
    /// completely because IsLocked is set.
    /// </summary>
    public void Lock()
    {
        this.IsLocked = true;
        transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + 0.8f);
        _faceTransform.position = new Vector3(_faceTransform.position.x, _faceTransform.position.y, _faceTransform.position.z + 0.8f);
        ImpostaColoreScuro();
        _faceTransform.gameObject.GetComponent<Renderer>().material = _faceMaterials[3];
        var colliders = GetComponentsInChildren<Collider>();
        foreach (var col in colliders)
        {
            Destroy(col);
        }
        AudioController.instance.PlayLockSound();
    }

    private void ImpostaColoreScuro()
    {
        var coloreScuro = new Color(0.34902f, 0.10588f, 0.10196f);
        foreach(var manina in ManineTriggers)
        {
            manina.SetColor(coloreScuro);
        }

        SetColor(_centralSphereRenderer, coloreScuro);
    }

    /// <summary>
    /// Sets the same colour on three shader properties through a MaterialPropertyBlock, overriding
    /// values only for this renderer.
    /// </summary>
    private void SetColor(Renderer targetRenderer, Color color)
    {
        var matProperties = new MaterialPropertyBlock();
        matProperties.SetColor("Color_48A70A3D", color);
        matProperties.SetColor("Color_F1D4F974", color);
        matProperties.SetColor("Color_537723E0", color);
        targetRenderer.SetPropertyBlock(matProperties);
    }

    private void UpdatePhisicsState(bool isGrabbing)
    {
        if (isGrabbing) //If we are grabbing 1 handler, then we want to freeze the central circle rotation
        {
            _centralSphereRigidbody.freezeRotation = true;
        }
        else // otherwise it must move and find a new hand
        {
            _centralSphereRigidbody.freezeRotation = false;
        }
    }

    private void ExecuteGrabbing(Manina manina)
    {
        
        CurrentPivot.centerOfMass = manina.transform.position;
    }

    /// <summary>
    /// A grab ends as soon as the held hand stops touching, but CanGrab on both players and
    /// CurrentManinaColliding stay as they are until Release runs on button up.
    /// </summary>
    void Update()
    {
        //Stop grab if manina isn't colliding anymore
        this.IsGrabbing = this.IsGrabbing && this.CurrentManinaColliding != null && this.CurrentManinaColliding.IsColliding;

        // The face follows the sphere in x and y but keeps its own z, which Lock has pushed
        // forward.
        _faceTransform.position = new Vector3(_centralSphereRigidbody.position.x, _centralSphereRigidbody.position.y,
            _faceTransform.position.z);
        _faceTransform.rotation = InitialFaceRotation;

        // A locked body freezes every position and rotation axis; a free one stays on its z plane
        // and may only spin about z.
        if (IsLocked)
        {
            _centralSphereRigidbody.constraints =
                RigidbodyConstraints.FreezePositionX |
                RigidbodyConstraints.FreezePositionY |
                RigidbodyConstraints.FreezePositionZ |
                RigidbodyConstraints.FreezeRotation;
        }
        else
        {
            CurrentPivot.constraints =
                RigidbodyConstraints.FreezePositionZ |
                RigidbodyConstraints.FreezeRotationX |
                RigidbodyConstraints.FreezeRotationY;
        }
    }

    public Manina GetFirstManinaColliding() => ManineTriggers.FirstOrDefault(m => m.IsColliding);

    /// <summary>
    /// Picks the colliding hand with the highest y. Max throws if no hand is colliding, so at least
    /// one must be. First then matches that y against every hand, colliding or not.
    /// </summary>
    public Manina GetBestManinaColliding()
    {
        var maxY = ManineTriggers.Where(m => m.IsColliding).Max(m => m.transform.position.y);

        return ManineTriggers.First(mt => mt.transform.position.y == maxY);
    }

    public void Move(float value)
    {
        // An input of exactly 0 does nothing.
        if (value == 0) return;

        if (IsGrabbing) //Handler grabbata
        {
            // direction is -1 for positive (rightward) input and 1 for leftward input; it picks
            // both the pivot side and the sign of the z axis.
            var direction = -1;

            if (value < 0) // movimento a sinistra
            {
                direction = 1;
            }

            // The pivot lies 0.4 units from the held hand in x: to its right for positive input (x
            // − 0.4 × −1) and to its left for negative input.
            Vector3 axisPosition = new Vector3(CurrentManinaColliding.transform.position.x - (0.4f * direction), CurrentManinaColliding.transform.position.y, CurrentManinaColliding.transform.position.z);

            // Turns the topmost transform by Speed × deltaTime × 100 degrees, whatever the input's
            // size; with Speed at 0.1 and 60 fps, that is about 0.17° per frame, or 10° per
            // second.
            _centralSphereTransform.root.RotateAround(
                axisPosition, 
                new Vector3(0, 0, direction),
                Speed * Time.deltaTime * 100);
        }
        else
        {
            if (!Mathf.Approximately(0, value))
            {
                // Torque is only added while the absolute angular velocity about z is at or below
                // CentralSphereMaxTorque; past that, the spin is zeroed outright.
                if (Mathf.Abs(_centralSphereRigidbody.angularVelocity.z) <= CentralSphereMaxTorque)
                {
                    _centralSphereRigidbody.AddTorque(-value * CentralSphereTorque * Speed);
                }
                else
                {
                    _centralSphereRigidbody.angularVelocity = Vector3.zero;
                }
            }
        }
    }

    public void Grab(Player otherPlayer)
    {
        /*no transfering of the grab,
         * if already grabbing 1 handler, then do not grab this one as well
         * this results in never possible that both players are grabbing at the same time
         */

        if (IsGrabbing) return;

        // CanGrab is false for both players while either one is holding, as set further down in
        // this method.
        if (!CanGrab) return;

        // Takes the first touching hand in list order, not the highest one.
        CurrentManinaColliding = GetFirstManinaColliding(); // il manina su cui aggrapparsi
        if (CurrentManinaColliding == null) return;

        CurrentManinaColliding.SetColor(Color.yellow);

        // Also locks out the partner, so when both press in the same frame, whichever Grab runs
        // first wins.
        CanGrab = false;
        otherPlayer.CanGrab = false;
        IsGrabbing = true;
        AudioController.instance.PlayGrabSound();
    }

    public void Release(Player otherPlayer)
    {
        // Only a player with a current hand gets past this check, so the partner letting go of its
        // own button leaves the grab alone.
        if (CurrentManinaColliding == null) return;

        CanGrab = true;
        otherPlayer.CanGrab = true;
        this.StartCoroutine(CountdownBeforeRestoringPhysicsEngine(this.GraceTimeBeforeSwitchingBackToPhysicEngine));
        IsGrabbing = false;
        if(CurrentManinaColliding != null)
            CurrentManinaColliding.SetColor(Color.red);
        CurrentManinaColliding = null;
    }

    public IEnumerator CountdownBeforeRestoringPhysicsEngine(float countdownValue)
    {
        float currCountdownValue = countdownValue;
        // Subtracts 1 for every 0.1 s waited, so the default 0.3 leaves the loop after one wait.
        while (currCountdownValue > 0f)
        {
            yield return new WaitForSeconds(0.1f);
            currCountdownValue--;
        }
    }

    public void StretchUp()
    {
        // The returned level indexes _faceMaterials directly, so the list needs an entry for each
        // level StretchablePlayer can return, as well as index 3 used by Lock.
        var stretchState = GetComponentInChildren<StretchablePlayer>().StretchUp();
        Debug.Log($"StretchUp - Level:{stretchState}");
        _faceTransform.gameObject.GetComponent<Renderer>().material = _faceMaterials[stretchState];
    }

    public void StretchDown()
    {
        var stretchState = GetComponentInChildren<StretchablePlayer>().StretchDown();
        Debug.Log($"StretchDown - Level:{stretchState}");
        _faceTransform.gameObject.GetComponent<Renderer>().material = _faceMaterials[stretchState];
    }
}
