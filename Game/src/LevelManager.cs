/*
 * Runs one level: spawns both player bodies at their spawn points, builds the spare-body icons,
 * starts the level music and plays an opening animation with input blocked. When both players
 * lock, PlayerController calls CheckForSolvedWounds, which refreshes every wound's bubble and
 * averages their coverage. Reaching MinPercentage plays the stitched animation and tells
 * GameManager the level is won. Otherwise a fresh pair spawns while spare bodies remain, or the
 * game-over animation plays and GameManager.GameOver runs. All three animations go through one
 * coroutine that holds input off until the animator leaves its "running" state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    public List<SplineArea> AllWounds = new List<SplineArea>();
    public List<GameObject> Icons = new List<GameObject>();
    public bool IsReady = false;
    private PlayerController _playerController;
    [SerializeField] private GameObject _playerPrefab;
    [SerializeField] private GameObject _player2Prefab;
    [SerializeField] private GameManager _gameManager;
    [SerializeField] private GameObject _iconPanel;
    [SerializeField] private GameObject _icon;
    [SerializeField] private GameObject _WoundStartAnimation;
    [SerializeField] private GameObject _WoundStitchedAnimation;
    [SerializeField] private GameObject _gameoverAnimation;
    /// <summary>
    /// Compared with the mean of the wounds' PercentageCovered values, so it is on a 0–100 scale.
    /// </summary>
    public int MinPercentage;
    /// <summary>
    /// Number of player pairs for the level, counting the pair spawned at Start.
    /// </summary>
    public int NumPupetti;
    public Transform P1SpawnPoint;
    public Transform P2SpawnPoint;
    /// <summary>
    /// Holds the sum, not the mean, of the wounds' percentages from the last check; two wounds at
    /// 60 and 80 store 140.
    /// </summary>
    public double TotalPercentageCovered;
    private bool _isChecking;
    [SerializeField] private AudioClip LevelSong;

    private void Start()
    {
        // SpawnPlayers below hands bodies to this controller, so it is looked up first.
        _playerController = FindObjectOfType<PlayerController>();
        
        SpawnPlayers();
        InitPupettiIcons();

        // Se è stata assegnata una traccia per il livello
        if (LevelSong != null)
        {
            AudioController.instance.PlayMusic(LevelSong, false, false);
        }

        _WoundStartAnimation.SetActive(true);
        AudioController.instance.PlayWoundStart();
        this.StartCoroutine(DisableInputUntillAnimationStatusReached(
            animator: _WoundStartAnimation.GetComponentInChildren<Animator>(),
            actionPostEnd: delegate
            {
                _WoundStartAnimation.SetActive(false); // Assicurarsi che la prima animazione scompaia
            }
        ));
    }
    /// <summary>
    /// Input goes off at once, because StartCoroutine runs the body up to its first yield
    /// immediately. The one-frame wait lets the just-activated animator update before its state is
    /// read. The loop then polls layer 0 each frame while the state is named "running". Input is
    /// re-enabled before the callback runs.
    /// </summary>
    private IEnumerator DisableInputUntillAnimationStatusReached(Animator animator, Action actionPostEnd )
    {
        _playerController.IsInputEnabled=false;
        yield return null;
        while (animator.GetCurrentAnimatorStateInfo(0).IsName("running"))
        {
            yield return null;
        }
        _playerController.IsInputEnabled = true;
        actionPostEnd.Invoke();
    }

    /// <summary>
    /// Instantiates the player 1 and player 2 prefabs at their spawn points and registers each with
    /// PlayerController by index, which overwrites its Player1 and Player2 references; earlier
    /// bodies stay in the scene.
    /// </summary>
    private void SpawnPlayers()
    {
        for (int i = 0; i < 2; i++)
        {
            if (i == 0)
            {
                var player = Instantiate(_playerPrefab);
                player.transform.position = P1SpawnPoint.transform.position;
                _playerController.SpawnForPlayers(player, i);
            }
            else
            {
                var player2 = Instantiate(_player2Prefab);
                player2.transform.position = P2SpawnPoint.transform.position;
                _playerController.SpawnForPlayers(player2, i);
            }
        }
    }

    public void CheckForSolvedWounds()
    {
        try
        {
            // The flag only blocks a nested call made while this body runs; the coroutines it
            // starts run later, after the finally has cleared it.
            if (_isChecking) return;

            _isChecking = true;

            // DisplayFumetto also updates each wound's PercentageCovered, so it must run before
            // the sum.
            foreach (var wound in AllWounds)
            {
                wound.DisplayFumetto();
            }

            TotalPercentageCovered = AllWounds.Sum(w => w.PercentageCovered);
            // Averages over the wound count: wounds at 60 and 80 give 140 / 2 = 70, which wins
            // when MinPercentage is 70 or less.
            if (TotalPercentageCovered / AllWounds.Count >= MinPercentage)
            {
                _WoundStitchedAnimation.SetActive(true);
                AudioController.instance.PlayWoundStitched();
                this.StartCoroutine(DisableInputUntillAnimationStatusReached(
                    animator: _WoundStitchedAnimation.GetComponentInChildren<Animator>(),
                    actionPostEnd: delegate
                    {
                        _gameManager.LevelWon();
                    }
                ));
            }
            else
            {
                // With NumPupetti at 3 the pair can fail twice and respawn (3 to 2 to 1); the
                // third failure reaches the else branch.
                if (NumPupetti > 1)
                {
                    SpawnPlayers();
                    NumPupetti--;
                    UpdatePupettiIcons();
                }
                else
                {
                    NumPupetti = 0;
                    // Removes the last remaining icon, if there is one, before the game-over
                    // animation.
                    UpdatePupettiIcons();

                    _gameoverAnimation.SetActive(true);

                    this.StartCoroutine(DisableInputUntillAnimationStatusReached(
                    animator: _gameoverAnimation.GetComponentInChildren<Animator>(),
                    actionPostEnd: delegate
                    {
                        _gameManager.GameOver();
                    }
                    )); ;
                }
            }
        }
        finally
        {
            _isChecking = false;
        }
    }

    /// <summary>
    /// Makes NumPupetti − 1 icons, one for each spare pair beyond the one already spawned; 3 gives
    /// 2 icons, and a value of 1 or less gives none.
    /// </summary>
    private void InitPupettiIcons()
    {
        for (int i = 0; i < NumPupetti - 1; i++)
            Icons.Add(Instantiate(_icon, _iconPanel.transform));
    }

    private void UpdatePupettiIcons()
    {
        // Destroyed icons compare equal to null in Unity, so this finds the first icon still
        // alive; no entry is ever removed from the list.
        var icon = Icons.Where(i => i != null).FirstOrDefault();
        if (icon != null)
            Destroy(icon);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
