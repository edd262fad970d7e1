/*
 * Turns drags on an on-screen stick into the static input vector, and uses keyboard or gamepad
 * axes while the stick is untouched. Both sources set rawInput, which Update eases into input
 * every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Joystick : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    private RectTransform stickRect;

    private Vector2 stickPos;
    private Vector2 rawInput;

    public static Vector2 input;

    private bool movingStick;
    private float stickSize = 128;

    void Start()
    {
        stickRect = transform.GetChild(0).GetComponent<RectTransform>();
        stickPos = GetComponent<RectTransform>().position;
        // The stick radius scales with screen height: 192 pixels at 1080.
        stickSize = Screen.height / 5.625f;
    }

    public virtual void OnDrag(PointerEventData data)
    {
        Vector3 newPos;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(stickRect, data.position, data.pressEventCamera, out newPos); // find new position
        stickRect.position = newPos;

        float distance = Vector3.Distance(newPos, stickPos);

        // Within a tenth of the radius the knob snaps back to the centre, giving a dead zone. Past
        // the radius it is clamped to the edge along the drag direction.
        if (distance < stickSize)
        {
            if (distance < stickSize / 10)
                stickRect.position = stickPos;
        }
        else
            stickRect.position = ((Vector2)newPos - stickPos).normalized * stickSize + stickPos;
            

        rawInput = new Vector2(stickRect.anchoredPosition.x / 128, stickRect.anchoredPosition.y / 128);
    }

    public virtual void OnPointerDown(PointerEventData data)
    {
        movingStick = true;
        OnDrag(data);
    }

    public virtual void OnPointerUp(PointerEventData data)
    {
        movingStick = false;
        stickRect.position = stickPos;
        rawInput = Vector2.zero;
    }

    void Update()
    {
        if (!movingStick)
            rawInput = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")).normalized;

        // Eases toward a target at rate 5 and back to rest at the faster rate 8. With no target,
        // input snaps to zero once its length is below 0.1.
        input = Vector2.Lerp(input, rawInput, Time.deltaTime * (rawInput == Vector2.zero ? 8f : 5f));
        if (rawInput == Vector2.zero && input.magnitude < 0.1f)
            input = Vector2.zero;
    }

    void OnDisable()
    {
        input = Vector2.zero;
        rawInput = Vector2.zero;
        if (Input.GetJoystickNames().Length != 0)
            Input.ResetInputAxes();
        stickRect.position = stickPos;
    }
}
