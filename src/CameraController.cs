/*
 * Moves the main camera every frame according to a mode that other scripts, such as
 * CinematicManager, switch. Wait leaves the camera where it was placed and only applies shake.
 * Fixed and FixedFocus only aim it, and Focus places it behind the player on the flat line toward
 * the target. Free orbits a pivot 0.7 above the player under touch drag, eases to 6 units away
 * within a 1 to 8 range, and settles its height 2 seconds after the last drag. WallCheck pulls the
 * camera in front of blocking geometry, and the water filter follows the camera's position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CameraController : MonoBehaviour
{
    public enum CameraMode
    {
        Free,
        Fixed,
        Focus,
        Wait,
        FixedFocus
    }

    public CameraMode mode;
    public Transform player;
    public Transform focusTarget;

    public LayerMask wallCheckLayers;
    float shake;

    /// <summary>
    /// Previous frame's pivot (player + 0.7 up), used to carry the camera by the player's movement.
    /// </summary>
    Vector3 lastPlayerPos;

    Vector3 focusOffset = new Vector3(0, 2, -6);
    float maxDistance = 8;
    float minDistance = 1;


    /// <summary>
    /// Starting at -2 keeps the two-second "recent drag" window closed when the scene begins.
    /// </summary>
    float lastCameraMove = -2f;
    bool centeringCamera;

    void Update()
    {
        if (mode == CameraMode.Wait)
        {
            Shake();
            return;
        }

        if (mode == CameraMode.Fixed)
        {
            transform.LookAt(player);
        }

        if (mode == CameraMode.Focus)
        {
            // The flat direction to the target is rotated into the offset, putting the camera 6
            // behind and 2 above the player along that line.
            transform.position = player.position + Quaternion.LookRotation(new Vector3(focusTarget.position.x - player.position.x, 0, focusTarget.position.z - player.position.z)) * focusOffset;
            WallCheck();
            transform.LookAt(focusTarget);
        }

        if (mode == CameraMode.FixedFocus)
        {
            transform.LookAt(focusTarget);
        }

        if (mode == CameraMode.Free)
        {
            Vector3 playerMoved = player.position + new Vector3(0, 0.7f, 0);

            // Carries the camera by the pivot's movement while the player has a parent or within 2
            // seconds of a drag.
            if (player.parent != null || lastCameraMove + 2 > Time.time)
            {
                transform.position += playerMoved - lastPlayerPos;
            }

            if (!centeringCamera)
            {
                if (TouchButton.cameraDrag != Vector2.zero)
                {
                    // Yaw turns about world up and pitch about the camera's right axis, both
                    // through the pivot; drag values act as degrees.
                    transform.RotateAround(playerMoved, Vector3.up, TouchButton.cameraDrag.x);
                    transform.RotateAround(playerMoved, transform.right, -TouchButton.cameraDrag.y);
                    lastCameraMove = Time.time;

                    //limit camera top
                    if (transform.eulerAngles.x > 85)
                    {
                        // eulerAngles.x lies in [0, 360), so 85–180 means looking down past 85°;
                        // the camera is then moved to one unit behind the player's forward at its
                        // current height.
                        if (transform.eulerAngles.x < 180)
                        {
                            transform.position = new Vector3(playerMoved.x, transform.position.y, playerMoved.z) - player.forward;
                        }
                    }
                }

                // Eases toward the point 6 units from the pivot along the current direction, but
                // restores the height so only the horizontal distance changes.
                Vector3 newPos = Vector3.Lerp(transform.position, playerMoved + (transform.position - playerMoved).normalized * 6, Time.deltaTime * 8);
                newPos.y = transform.position.y;
                transform.position = newPos;

                // Measured in 3D before the minimum-distance correction below.
                float distance = Vector3.Distance(playerMoved, transform.position);

                //lock min distance
                Vector2 distVec = new Vector2(transform.position.x, transform.position.z) - new Vector2(player.position.x, player.position.z);
                float distMag = distVec.magnitude;

                // Horizontal distance from the player's feet; inside 1 unit the camera is pushed
                // out to exactly 1 unit.
                if (distMag < minDistance)
                {
                    newPos = player.position + new Vector3(distVec.x, 0, distVec.y).normalized * minDistance;
                    newPos.y = transform.position.y;
                    transform.position = newPos;
                }

                // Caps the 3D distance to the pivot at 8 units.
                if (distance > maxDistance)
                {
                    transform.position = playerMoved + (transform.position - playerMoved).normalized * maxDistance;
                }

                // Once 2 seconds pass without a drag, the height eases toward the pivot + 1.5,
                // which is 2.2 above the player.
                if (lastCameraMove + 2 < Time.time)
                {
                    transform.position = new Vector3(transform.position.x, Mathf.Lerp(transform.position.y, playerMoved.y + 1.5f, Time.deltaTime * 4), transform.position.z);
                }
            }

            // Centering restarts on every frame the flag is set.
            if (TouchButton._camera)
            {
                CenterCamera();
            }

            // Aiming and the wall check come after every position change, and lastPlayerPos is
            // saved last for the next frame's movement.
            transform.LookAt(playerMoved);
            WallCheck();
            lastPlayerPos = playerMoved;
        }

        Shake();

        GameManager.instance.ShowWaterFilter(PlayerController.waterBounds.Contains(transform.position));
    }

    void WallCheck()
    {
        // A 0.15-radius sphere is cast from 0.8 above the player toward the camera, on
        // wallCheckLayers only and ignoring triggers.
        Vector3 start = player.position + new Vector3(0, 0.8f, 0);

        Vector3 dir = transform.position - start;

        RaycastHit hit = new RaycastHit();
        Ray ray = new Ray(start, dir);

        if (Physics.SphereCast(ray, 0.15f, out hit, dir.magnitude, wallCheckLayers, QueryTriggerInteraction.Ignore))
        {
            // The camera moves to the hit point. Closer than 1 unit, the player's first child is
            // scaled to zero and pitch is removed. The scale is only changed when something is
            // hit.
            transform.position = start + hit.distance * ray.direction;
            if ((transform.position - start).sqrMagnitude < 1)
            {
                player.GetChild(0).localScale = Vector3.zero;
                transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
            }
            else
            {
                player.GetChild(0).localScale = Vector3.one;
            }
        }
    }

    public void ShakeScreen()
    {
        // The strength decays by one per second and stops below 0.1, giving about 0.9 s of jitter.
        shake = 1;
    }

    void Shake()
    {
        if (shake > 0.1f)
        {
            // A random offset inside a sphere of radius shake is added each frame.
            transform.position += Random.insideUnitSphere * shake;
            shake -= Time.deltaTime;
        }
        else
        {
            shake = 0;
        }
    }

    void SetDistance(float newDist, Vector2 dir)
    {
        // Places the camera newDist away from the player's feet, horizontally along dir, keeping
        // its height.
        Vector3 newPos = player.position + new Vector3(dir.x, 0, dir.y).normalized * newDist;
        newPos.y = transform.position.y;
        transform.position = newPos;
    }

    public void CenterCamera()
    {
        // Stopping all coroutines cancels any centering already running before a new one begins.
        StopAllCoroutines();
        centeringCamera = false;
        // The player's rotation is captured once, so turning during centering does not change the
        // goal.
        StartCoroutine(CenterCoroutine(player.rotation));
    }

    IEnumerator CenterCoroutine(Quaternion forward)
    {
        centeringCamera = true;
        // The distance starts high so the loop runs at least once. It ends when the squared
        // distance falls under 0.05 or after 1 second.
        float distance = 100;
        float endTime = Time.time + 1f;

        while (distance > 0.05f && endTime > Time.time)
        {
            yield return new WaitForEndOfFrame();
            // The goal follows the player's current position using the captured rotation, 6 behind
            // and 2 above. Only position is set; Update's LookAt aims the camera, and Free-mode
            // drag and distance logic wait while centeringCamera is true.
            Vector3 targetPos = player.position + forward * new Vector3(0, 2, -6);
            transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * 8);
            distance = (transform.position - targetPos).sqrMagnitude;
        }

        centeringCamera = false;
    }
}
