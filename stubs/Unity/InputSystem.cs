// Stand-in for Unity's Input System package (VirtualMouseInput, the virtual mouse's position, InputState).
namespace UnityEngine.InputSystem.Controls
{
    public class Vector2Control
    {
        internal Vector2 current;
        public Vector2 value => current;
        public Vector2 ReadValue() => current;
    }
}

namespace UnityEngine.InputSystem
{
    public class Mouse
    {
        public readonly Controls.Vector2Control position = new Controls.Vector2Control();
    }
}

namespace UnityEngine.InputSystem.LowLevel
{
    public static class InputState
    {
        public static void Change(Controls.Vector2Control control, Vector2 value) => control.current = value;
    }
}

namespace UnityEngine.InputSystem.UI
{
    /// <summary>
    /// Unlike the package's component, this stub never moves the virtual mouse or cursorTransform.
    /// </summary>
    public class VirtualMouseInput : MonoBehaviour
    {
        public Mouse virtualMouse { get; } = new Mouse();
        public RectTransform cursorTransform;
        public float cursorSpeed = 400;
    }
}
