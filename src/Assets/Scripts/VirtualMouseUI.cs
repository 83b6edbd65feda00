/*
 * Keeps two on-screen cursor images, one for the mouse and one for the gamepad, at one shared
 * canvas-local position and shows only the one matching the input last used. Awake caches the
 * RectTransforms and camera that Start and Update depend on. Each Update reads stick and mouse
 * activity, eases the gamepad cursor toward the selected UI element and switches mode when the
 * other device takes over. It then stores the winning position in currentPosition, which
 * SyncCursorPositions copies to both cursors. The Submit button raycasts at the gamepad cursor and
 * clicks the first hit, and LateUpdate keeps the virtual mouse on screen.
 */
using UnityEngine;
using UnityEngine.InputSystem.UI;

public class VirtualMouseUI : MonoBehaviour
{
    /// <summary>
    /// Every cursor position is expressed in this rectangle's local space, and its parent Canvas
    /// supplies uiCamera.
    /// </summary>
    [SerializeField] RectTransform canvasRectTransform;
    [SerializeField] GameObject gamepadCursor;
    [SerializeField] GameObject mouseCursor;

    private RectTransform mouseRectTransform;
    private RectTransform gamepadRectTransform;

    VirtualMouseInput virtualMouseInput;
    Camera uiCamera;
    /// <summary>
    /// The single canvas-local position that both cursors are snapped to at the end of Start and of
    /// every Update.
    /// </summary>
    Vector2 currentPosition;
    /// <summary>
    /// Updated only when the pointer moves more than 0.5 px, so drift below that threshold builds
    /// up until it crosses.
    /// </summary>
    Vector2 lastMousePosition;

    enum InputMode { Mouse, Gamepad }
    InputMode currentInputMode = InputMode.Mouse;

    private void Awake()
    {
        virtualMouseInput = GetComponent<VirtualMouseInput>();
        // The system cursor is hidden, and the cursor images below are drawn in its place.
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.None;

        // ClickUIUnderCursor does nothing while this camera is null.
        uiCamera = canvasRectTransform.GetComponentInParent<Canvas>().worldCamera;

        mouseRectTransform = mouseCursor.GetComponent<RectTransform>();
        gamepadRectTransform = gamepadCursor.GetComponent<RectTransform>();
    }

    private void Start()
    {
        Vector2 localMousePos;
        // Converts the screen mouse point to canvas-local coordinates; if the conversion fails,
        // the cursors keep their existing positions.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
                canvasRectTransform,
                Input.mousePosition,
                uiCamera,
                out localMousePos))
        {
            mouseRectTransform.anchoredPosition = localMousePos;
            gamepadRectTransform.anchoredPosition = localMousePos;
            currentPosition = localMousePos;
        }

        gamepadCursor.SetActive(false);
        mouseCursor.SetActive(true);

        SyncCursorPositions();
    }

    private void Update()
    {
        bool isGamepadActive = IsGamepadActive();
        bool mouseMoved = MouseMoved();

        // Submit always clicks at the gamepad cursor's position, whichever mode is current.
        if (Input.GetButtonDown("Submit"))
        {
            ClickUIUnderCursor();
        }

        if (isGamepadActive)
        {
            GameObject selectedObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
            if (selectedObject != null)
            {
                RectTransform selectedRectTransform = selectedObject.GetComponent<RectTransform>();
                if (selectedRectTransform != null)
                {
                    Vector3 targetPosition = selectedRectTransform.position;
                    // A lerp factor of 10 × deltaTime moves about a sixth of the remaining
                    // distance per frame at 60 fps, so the cursor eases in rather than jumping.
                    gamepadRectTransform.position = Vector3.Lerp(gamepadRectTransform.position, targetPosition, Time.deltaTime * 10);
                }
            }
        }

        InputMode newInputMode = currentInputMode;

        // A switch needs the new device active and the current one idle in the same frame; when
        // both are active, the mode stays as it is.
        if (currentInputMode == InputMode.Mouse && isGamepadActive && !mouseMoved)
        {
            newInputMode = InputMode.Gamepad;
        }
        else if (currentInputMode == InputMode.Gamepad && mouseMoved && !isGamepadActive)
        {
            newInputMode = InputMode.Mouse;
        }

        if (newInputMode != currentInputMode)
        {
            currentInputMode = newInputMode;

            if (currentInputMode == InputMode.Gamepad)
            {
                // Hands the last position over so the newly shown cursor appears where the hidden
                // one was.
                currentPosition = mouseRectTransform.anchoredPosition;
                gamepadRectTransform.anchoredPosition = currentPosition;
                gamepadCursor.SetActive(true);
                mouseCursor.SetActive(false);
            }
            else
            {
                currentPosition = gamepadRectTransform.anchoredPosition;
                mouseRectTransform.anchoredPosition = currentPosition;
                gamepadCursor.SetActive(false);
                mouseCursor.SetActive(true);
            }
        }

        Vector2 localMousePos;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
                canvasRectTransform,
                Input.mousePosition,
                uiCamera,
                out localMousePos))
        {
            // This follows the pointer even in gamepad mode, but SyncCursorPositions below
            // overwrites it with currentPosition.
            mouseRectTransform.anchoredPosition = localMousePos;
        }

        // Stick input takes precedence over mouse movement when both happen in the same frame.
        if (isGamepadActive)
        {
            currentPosition = gamepadRectTransform.anchoredPosition;
        }
        else if (mouseMoved)
        {
            currentPosition = mouseRectTransform.anchoredPosition;
        }

        SyncCursorPositions();
    }

    private void ClickUIUnderCursor()
    {
        if (uiCamera == null || gamepadCursor == null)
        {
            return;
        }

        RectTransform gamepadRectTransform = gamepadCursor.GetComponent<RectTransform>();

        // The cursor's world position is turned into screen pixels, because EventSystem raycasts
        // work in screen space.
        Vector2 cursorScreenPosition = RectTransformUtility.WorldToScreenPoint(uiCamera, gamepadRectTransform.position);

        UnityEngine.EventSystems.PointerEventData pointerData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        pointerData.position = cursorScreenPosition;

        System.Collections.Generic.List<UnityEngine.EventSystems.RaycastResult> results = new System.Collections.Generic.List<UnityEngine.EventSystems.RaycastResult>();
        UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointerData, results);

        if (results.Count > 0)
        {
            // Only the first entry of the RaycastAll result list is selected and clicked.
            GameObject uiElement = results[0].gameObject;
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(uiElement);
            UnityEngine.EventSystems.ExecuteEvents.Execute(uiElement, pointerData, UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
        }
    }

    private void LateUpdate()
    {
        Vector2 pos = virtualMouseInput.virtualMouse.position.value;
        // For example, on a 1920×1080 screen, (2000, -5) becomes (1920, 0).
        pos.x = Mathf.Clamp(pos.x, 0f, Screen.width);
        pos.y = Mathf.Clamp(pos.y, 0f, Screen.height);
        UnityEngine.InputSystem.LowLevel.InputState.Change(virtualMouseInput.virtualMouse.position, pos);
    }

    bool IsGamepadActive()
    {
        // 0.01 acts as a dead zone, so tiny stick noise does not count as gamepad use.
        return Mathf.Abs(Input.GetAxis("Horizontal")) > 0.01f ||
               Mathf.Abs(Input.GetAxis("Vertical")) > 0.01f;
    }

    bool MouseMoved()
    {
        Vector2 currentMousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

        // For example, a move from (100, 100) to (100.3, 100.3) is about 0.42 px and is ignored.
        if (Vector2.Distance(currentMousePosition, lastMousePosition) > 0.5f)
        {
            lastMousePosition = currentMousePosition;
            return true;
        }
        return false;
    }

    void SyncCursorPositions()
    {
        gamepadRectTransform.anchoredPosition = currentPosition;
        mouseRectTransform.anchoredPosition = currentPosition;
    }
}
