using AlbeDor.CommonEntities.Enums;
using System.Numerics;

namespace AlbeDor.CommonEntities.Input
{
    /// <summary>
    /// One mouse or keyboard event as the engine and the view components see it. The object is
    /// reused: each From... call overwrites the event and keeps KeyHold, the buttons and modifier
    /// keys held down so far.
    /// </summary>
    public class InputEventsArgs
    {
        // Windows virtual-key codes of the modifier keys.
        private const int ShiftKeyCode = 16;
        private const int CtrlKeyCode = 17;
        private const int AltKeyCode = 18;

        public InputEventType Type { get; private set; }
        public bool Down { get; private set; }
        public Vector2 Location { get; private set; }
        public int Wheel { get; private set; }
        public int KeyCode { get; private set; }
        public KeyHold KeyHold { get; private set; }

        /// <summary>
        /// The cursor jumped (it was wrapped around the view), so the next movement is measured
        /// from Location, not from the previous position.
        /// </summary>
        public bool ResetMousePosition { get; private set; }

        /// <summary>
        /// A middle button press while Ctrl is held comes as CtrlMiddleButton.
        /// </summary>
        public void FromMouse(InputEventType type, bool down, Vector2 location, int wheel, bool isLoopBack)
        {
            UpdateHold(type, down);
            Type = type == InputEventType.MiddleButton && KeyHold.HasFlag(KeyHold.Ctrl)
                ? InputEventType.CtrlMiddleButton
                : type;
            Down = down;
            Location = location;
            Wheel = wheel;
            KeyCode = 0;
            ResetMousePosition = isLoopBack;
        }

        public void FromMouse(InputEvent inputEvent, Vector2 location, int wheel)
        {
            FromMouse(inputEvent.Type, inputEvent.Down, location, wheel, false);
        }

        public void FromKey(InputEventType type, int keyCode, bool down)
        {
            switch (keyCode)
            {
                case ShiftKeyCode:
                    SetHold(KeyHold.Shift, down);
                    break;
                case CtrlKeyCode:
                    SetHold(KeyHold.Ctrl, down);
                    break;
                case AltKeyCode:
                    SetHold(KeyHold.Alt, down);
                    break;
            }
            Type = type;
            Down = down;
            KeyCode = keyCode;
            Wheel = 0;
            ResetMousePosition = false;
        }

        /// <summary>
        /// A modifier or command key event; Location stays where the mouse was last.
        /// </summary>
        public void FromKeyboard(InputEvent inputEvent)
        {
            UpdateHold(inputEvent.Type, inputEvent.Down);
            Type = inputEvent.Type;
            Down = inputEvent.Down;
            KeyCode = 0;
            Wheel = 0;
            ResetMousePosition = false;
        }

        private void UpdateHold(InputEventType type, bool down)
        {
            switch (type)
            {
                case InputEventType.LeftButton:
                    SetHold(KeyHold.LeftButton, down);
                    break;
                case InputEventType.RightButton:
                    SetHold(KeyHold.RightButton, down);
                    break;
                case InputEventType.MiddleButton:
                    SetHold(KeyHold.MiddleButton, down);
                    break;
                case InputEventType.XButton1:
                    SetHold(KeyHold.XButton1, down);
                    break;
                case InputEventType.XButton2:
                    SetHold(KeyHold.XButton2, down);
                    break;
                case InputEventType.Ctrl:
                    SetHold(KeyHold.Ctrl, down);
                    break;
                case InputEventType.Alt:
                    SetHold(KeyHold.Alt, down);
                    break;
                case InputEventType.Shift:
                    SetHold(KeyHold.Shift, down);
                    break;
            }
        }

        private void SetHold(KeyHold flag, bool down)
        {
            KeyHold = down ? KeyHold | flag : KeyHold & ~flag;
        }
    }
}
