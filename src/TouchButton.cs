/*
 * Turns on-screen touch buttons and the Jump, Attack and Camera input buttons into static flags
 * read by other scripts. Each instance handles one ButtonType. The Camera and CameraDrag instances
 * clear their flag or delta in LateUpdate, after the frame's Update calls have read them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchButton : MonoBehaviour, IPointerDownHandler, IDragHandler
{
	public enum ButtonType { Jump, Attack, Camera, CameraDrag };
	public ButtonType type;

	public static bool jump, attack, _camera;
	public static Vector2 cameraDrag;	// Delta

	public void OnPointerDown(PointerEventData data)
	{
		if (type == ButtonType.Jump)
			jump = true;
		else if (type == ButtonType.Attack)
			attack = true;
		else if (type == ButtonType.Camera)
			_camera = true;
	}

	public void OnDrag(PointerEventData data)
	{
		if (type == ButtonType.CameraDrag)
		{
			// The drag delta is scaled to degrees: a 19.2-pixel move on a 1920-wide screen gives
			// 3.6 degrees of yaw. Pitch is scaled by 140 over the screen height and capped at ±10
			// per event.
			cameraDrag.x = (data.delta.x / Screen.width) * 360;
			cameraDrag.y = (data.delta.y / Screen.height) * 140;

			cameraDrag.y = Mathf.Clamp(cameraDrag.y, -10, 10);
		}
	}

	void Update()
	{
		if (GameManager.pause || CinematicManager.instance.isRunning)
			return;

		if (type == ButtonType.Jump && Input.GetButtonDown("Jump"))
			jump = true;
		else if (type == ButtonType.Attack && Input.GetButtonDown("Attack"))
			attack = true;
		else if (type == ButtonType.Camera && Input.GetButtonDown("Camera"))
			_camera = true;
	}

	private void LateUpdate()
	{
		if (type == ButtonType.Camera)
			_camera = false;
		else if(type == ButtonType.CameraDrag)
			cameraDrag = Vector2.zero;
	}
}
