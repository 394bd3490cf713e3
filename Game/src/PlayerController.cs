/*
 * Reads two Rewired players, ids 0 and 1, each frame and turns their input into calls on the two
 * spawned Player bodies: horizontal movement, grab while held, release on button up, stretch on
 * button up and a joint lock. LevelManager fills Player1 and Player2 through SpawnForPlayers and
 * switches IsInputEnabled around its animations. When both lock buttons are held together, both
 * bodies lock and the level's wound check runs.
 */
using UnityEngine;
using Rewired;

public class PlayerController : MonoBehaviour
{
    public LevelManager LevelManager;
    public Player Player1;
    public Player Player2;
    Rewired.Player _player1Controls;
    Rewired.Player _player2Controls;
    private bool player1Locked;
    private bool player2Locked;

    public bool IsInputEnabled;

    // Start is called before the first frame update
    void Start()
    {
        LevelManager = FindObjectOfType<LevelManager>();
        _player1Controls = ReInput.players.GetPlayer(0);
        _player2Controls = ReInput.players.GetPlayer(1);

    }

    public void SpawnForPlayers(GameObject prefab, int id)
    {
        // Id 0 fills Player1 and any other id fills Player2; a respawn simply overwrites the
        // reference.
        if(id==0)
            Player1 = prefab.GetComponent<Player>();
        else
            Player2 = prefab.GetComponent<Player>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!IsInputEnabled)
            return;

        // Nothing runs until both bodies are registered.
        if (Player1 != null && Player2 != null)
        {
            //Muove Player1
            Player1.Move(_player1Controls.GetAxis("Move Horizontal"));
            //Muove Player2
            Player2.Move(_player2Controls.GetAxis("Move Horizontal"));
            //Grab Player1
            if (_player1Controls.GetButton("Grab"))
            {
                // GetButton is true on every frame while held, so the grab keeps being attempted
                // until a hand touches something grabbable.
                Player1.Grab(Player2);
            }
            //Grab Player2
            if (_player2Controls.GetButton("Grab"))
            {
                Player2.Grab(Player1);
            }
            //Rilascia Player1
            if (_player1Controls.GetButtonUp("Grab"))
            {
                // Both releases run after both grabs within the same frame.
                Player1.Release(Player2);
            }
            //Rilascia Player2
            if (_player2Controls.GetButtonUp("Grab"))
            {
                Player2.Release(Player1);
            }
            //Player1 scala su
            if (_player1Controls.GetButtonUp("ScaleUp"))
            {
                // Stretching happens on button release and is ignored for locked bodies.
                if (!Player1.IsLocked)
                    Player1.StretchUp();
            }
            //Player1 scala giù
            if (_player1Controls.GetButtonUp("ScaleDown"))
            {
                if (!Player1.IsLocked)
                    Player1.StretchDown();
            }
            //Player2 scala su
            if (_player2Controls.GetButtonUp("ScaleUp"))
            {
                if (!Player2.IsLocked)
                    Player2.StretchUp();
            }
            //Player2 scala giù
            if (_player2Controls.GetButtonUp("ScaleDown"))
            {
                if (!Player2.IsLocked)
                    Player2.StretchDown();   
            }

            // Each flag is true only while its Lock button is held, so the presses must overlap;
            // pressing and letting go before the partner presses does nothing.
            if (_player1Controls.GetButtonDown("Lock"))
            {
                player1Locked = true;
            }

            if (_player1Controls.GetButtonUp("Lock"))
            {
                player1Locked = false;
            }


            if (_player2Controls.GetButtonDown("Lock"))
            {
                player2Locked = true;
            }

            if (_player2Controls.GetButtonUp("Lock"))
            {
                player2Locked = false;
            }


            if (player1Locked == true && player2Locked == true)
            {
                Debug.Log("Entrambi stanno premendo LOCK");
                // The flags are cleared so that still-held buttons do not lock again on the next
                // frame; a new press is needed.
                player1Locked = false;
                player2Locked = false;
                Player1.Lock();
                Player2.Lock();
                // The check may respawn players through SpawnForPlayers, replacing Player1 and
                // Player2 before the next frame.
                LevelManager.CheckForSolvedWounds();
            }
        }
    }
}
