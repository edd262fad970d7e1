/*
 * When the player enters, puts the eight tiles back in a fixed scrambled layout and marks cell (2,
 * 2) as empty, unless the puzzle is already solved.
 */
using UnityEngine;

public class SlidingPuzzleReset : MonoBehaviour {

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player") || transform.parent.GetComponent<SlidingPuzzle>().win)
        {
            return;
        }

        // The eight cells are all different and none is (2, 2), so the empty cell set below is the
        // one free slot.
        transform.parent.GetChild(0).GetComponent<SlidingPuzzlePiece>().SetPos(0, 0);
        transform.parent.GetChild(1).GetComponent<SlidingPuzzlePiece>().SetPos(2, 0);
        transform.parent.GetChild(2).GetComponent<SlidingPuzzlePiece>().SetPos(0, 1);
        transform.parent.GetChild(3).GetComponent<SlidingPuzzlePiece>().SetPos(0, 2);
        transform.parent.GetChild(4).GetComponent<SlidingPuzzlePiece>().SetPos(1, 2);
        transform.parent.GetChild(5).GetComponent<SlidingPuzzlePiece>().SetPos(1, 0);
        transform.parent.GetChild(6).GetComponent<SlidingPuzzlePiece>().SetPos(1, 1);
        transform.parent.GetChild(7).GetComponent<SlidingPuzzlePiece>().SetPos(2, 1);
        transform.parent.GetComponent<SlidingPuzzle>().SetEmpty(2, 2);
    }
}
