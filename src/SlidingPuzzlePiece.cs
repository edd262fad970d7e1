/*
 * A touch on this tile's trigger asks the parent puzzle to move it. SetPos glides the tile to a
 * grid cell with its box collider turned off, so it cannot trigger again mid-slide.
 */
using UnityEngine;
using System.Collections;

public class SlidingPuzzlePiece : MonoBehaviour {

    void OnTriggerEnter()
    {
        transform.parent.GetComponent<SlidingPuzzle>().MovePiece(transform.GetSiblingIndex());
    }

    public void SetPos(int x, int y)
    {
        // A new target replaces any slide still running.
        StopAllCoroutines();
        StartCoroutine(TranslateTo(x, y));
    }

    IEnumerator TranslateTo(int x, int y)
    {
        // Deactive collider to avoid collision
        GetComponent<BoxCollider>().enabled = false;
        bool finished = false;
        // Inverse of the parent's mapping: column 0 is local x 3, column 2 is x -3, and row 2 is
        // local z 3.
        Vector3 target = new Vector3(3 - x * 3, 0, -3 + y * 3);

        while (!finished)
        {
            // Lerp to position
            transform.localPosition = Vector3.Lerp(transform.localPosition, target, Time.deltaTime * 8f);

            // Wait position reached
            if (Mathf.Abs(transform.localPosition.x - target.x) < 0.02f)
            {
                if (Mathf.Abs(transform.localPosition.z - target.z) < 0.02f)
                {
                    finished = true;
                }
            }

            yield return new WaitForEndOfFrame();
        }

        GetComponent<BoxCollider>().enabled = true;
    }
}
