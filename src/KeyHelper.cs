/*
 * Draws a line from the player to the cage of the bear whose key is held. SetCage searches the
 * first eight children of Cages for a matching bearID to find that cage. ToggleHelp shows or hides
 * the line without changing whether a key is held.
 */
using UnityEngine;

public class KeyHelper : MonoBehaviour {

    bool hasKey;
    Vector3 cagePos;

    LineRenderer lr;
    bool activateHelp = true;

    void Start ()
    {
        lr = GetComponent<LineRenderer>();
        lr.enabled = false;
	}
	
	void Update ()
    {
        if (hasKey && activateHelp)
        {
            Vector3[] pos = { PlayerController.playerT.position, cagePos };
            lr.SetPositions(pos);        
        }
	}

    public void SetCage(int cage)
    {
        Transform cagesPreview = GameObject.Find("Cages").transform;
        cagePos = Vector3.zero;
        hasKey = false;
        lr.enabled = false;

        for (int i = 0; i < 8; i++)
        {
            if (cagesPreview.GetChild(i).GetComponent<BearCage>().bearID == cage)
            {
                cagePos = cagesPreview.GetChild(i).position;
            }
        }

        // If no cage has matched, cagePos is still zero and the line stays off.
        if (cagePos == Vector3.zero)
        {
            return;     // Exception; bear in other level
        }

        hasKey = true;
        lr.enabled = activateHelp;
    }

    public void ToggleHelp(bool activate)
    {
        activateHelp = activate;

        if (hasKey)
        {
            lr.enabled = activate;
        }
    }
}
