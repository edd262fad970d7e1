/*
 * Flips a lever and runs the effect named by action, which moves stairs, a lift or puzzle pieces
 * according to the new state. Puzzle pieces slide up or down within their parent, Puzzle Plane.
 */
using System.Collections;
using UnityEngine;

public class Lever : MonoBehaviour
{
    private Animator anim;
    private bool isActive;
    public string action;

    void Start()
    {
        anim = GetComponent<Animator>();
    }

    public void Trigger()
    {
        isActive = !isActive;
        anim.SetBool("enabled", isActive);

        // action must be the name of one of the private methods below; that method runs after
        // isActive has flipped.
        Invoke(action, 0);
    }

    private void ToogleStairsCinematic()
    {
        CinematicManager.instance.StartCinematic(new Cinematic(string.Empty, new Vector3(-11, 16, 18), new Vector3(43, 48, 2), CameraController.CameraMode.Wait, 2, string.Empty));
        GameObject.Find("Stone Blocks").GetComponent<Animator>().SetBool("enabled", isActive);
    }

    private void PuzzleLever1()
    {
        TooglePuzzlePiece(1, false);
        TooglePuzzlePiece(4, true);
    }

    private void PuzzleLever2()
    {
        TooglePuzzlePiece(0, false);
        TooglePuzzlePiece(3, true);
    }

    private void PuzzleLever3()
    {
        TooglePuzzlePiece(2, false);
        TooglePuzzlePiece(5, false);
    }

    /// <summary>
    /// A piece that is not inverted rises to 0.5 when the lever is on and sinks to -0.48 when it is
    /// off; an inverted piece does the opposite.
    /// </summary>
    private void TooglePuzzlePiece(byte childIndex, bool inverse)
    {
        if (inverse)
            StartCoroutine(MovePiece(childIndex, isActive ? -0.48f : 0.5f));
        else
            StartCoroutine(MovePiece(childIndex, isActive ? 0.5f : -0.48f));
    }

    private IEnumerator MovePiece(byte childIndex, float target)
    {
        float endTime = Time.time + 0.5f;
        Transform piece = GameObject.Find("Puzzle Plane").transform.GetChild(childIndex).transform;
        Vector3 localPos = piece.localPosition;

        while (endTime > Time.time)
        {
            // Each frame closes about eight times deltaTime of the remaining gap, and after half a
            // second the piece snaps exactly to target. x and z stay at their starting values.
            piece.localPosition = new Vector3(localPos.x, Mathf.Lerp(piece.localPosition.y, target, Time.deltaTime * 8), localPos.z);
            yield return new WaitForEndOfFrame();
        }

        piece.localPosition = new Vector3(localPos.x, target, localPos.z);
    }

    private void ToogleSnowLift()
    {
        GameObject.Find("level_2_lift").GetComponent<Animator>().SetFloat("speed", isActive ? 1 : 0);
    }
}
