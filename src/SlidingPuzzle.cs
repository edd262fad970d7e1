/*
 * Runs a 3 by 3 sliding-tile puzzle whose first eight children, in sibling order, are the tiles. A
 * touched tile calls MovePiece, which converts the tile's local position to a grid cell. If that
 * cell is next to the empty one, the tile slides over and its old cell becomes empty. Every call
 * restarts a one-second timer for the win check. A solved grid spawns a key above the puzzle and
 * blocks further moves. The trigger holds the camera in a fixed top-down view while the player is
 * inside.
 */
using UnityEngine;

public class SlidingPuzzle : MonoBehaviour {

    public GameObject keyPrefab;

    int emptyX = 2;
    int emptyY = 2;

    [HideInInspector]
    public bool win;

	public void MovePiece(int childId)
    {
        if (win)
        {
            return;
        }

        // Piece position to actual position in matrix
        int actX = 1 - Mathf.RoundToInt(transform.GetChild(childId).localPosition.x) / 3;
        int actY = 1 + Mathf.RoundToInt(transform.GetChild(childId).localPosition.z) / 3;

        int horizontalMove = 0;
        int verticalMove = 0;
        
        // Check position relative to empty piece
        if (actX - 1 >= 0 && emptyX == actX - 1 && emptyY == actY)
        {
            horizontalMove = 1;
        }
        else if (actX + 1 < 3 && emptyX == actX + 1 && emptyY == actY)
        {
            horizontalMove = -1;
        }
        else if (actY - 1 >= 0 && emptyY == actY - 1 && emptyX == actX)
        {
            verticalMove = -1;
        }
        else if (actY + 1 < 3 && emptyY == actY + 1 && emptyX == actX)
        {
            verticalMove = 1;
        }

        if (horizontalMove != 0 || verticalMove != 0)
        {
            SetEmpty(actX, actY);
            transform.GetChild(childId).GetComponent<SlidingPuzzlePiece>().SetPos(actX - horizontalMove, actY + verticalMove);
        }

        CancelInvoke("CheckForWin");
        Invoke("CheckForWin", 1f);
	}

    // Increment index foreach pieces in hierarchy; check index position
    void CheckForWin()
    {
        bool winGame = true;

        // Solved when the tile at sibling index i sits at column i % 3 and row i / 3; index 5, for
        // example, must be at column 2, row 1.
        for (int i = 0; i < 8; i++)
        {
            int x = 1 - Mathf.RoundToInt(transform.GetChild(i).localPosition.x) / 3;
            int z = 1 + Mathf.RoundToInt(transform.GetChild(i).localPosition.z) / 3;

            if (i % 3 != x || i / 3 != z)
            {
                winGame = false;
            }
        }

        win = winGame;

        // Give a key to the player
        if (win)
        {
            GameObject key = Instantiate(keyPrefab, transform.position + Vector3.up * 4f, Quaternion.identity);
            key.GetComponent<Collectible>().keyID = 12;     // Last bear
        }
    }

    // Free slot
    public void SetEmpty(int x, int y)
    {
        emptyX = Mathf.Clamp(x, 0, 2);
        emptyY = Mathf.Clamp(y, 0, 2);
    }

    #region Camera

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Wait;
            // Places the camera 12.5 units above the puzzle and 3 along its local z, looking down
            // at 80 degrees.
            Camera.main.transform.position = transform.position + transform.rotation * new Vector3(0, 12.5f, 3);
            Camera.main.transform.rotation = Quaternion.Euler(80, transform.eulerAngles.y + 180, 0);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Free;
            Camera.main.transform.position = PlayerController.playerT.position + transform.rotation * new Vector3(0, 2, 6);
        }
    }

    #endregion
}
