using BatchActions;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Virtual key codes, with the values of the Windows virtual keys; NOOP means no key.
    /// </summary>
    public enum VirtualKeyCode : ushort
    {
        NOOP = 0,
        BACK = 0x08,
        TAB = 0x09,
        RETURN = 0x0D,
        CAPITAL = 0x14,
        ESCAPE = 0x1B,
        SPACE = 0x20,
        END = 0x23,
        HOME = 0x24,
        LEFT = 0x25,
        UP = 0x26,
        RIGHT = 0x27,
        DOWN = 0x28,
        INSERT = 0x2D,
        DELETE = 0x2E,
        MULTIPLY = 0x6A,
        ADD = 0x6B,
        SUBTRACT = 0x6D,
        DIVIDE = 0x6F,
        F1 = 0x70,
        F2,
        F3,
        F4,
        F5,
        F6,
        F7,
        F8,
        F9,
        F10,
        F11,
        F12,
        F13,
        F14,
        F15,
        F16
    }

    /// <summary>
    /// Sends key presses to the active remote session through the OS key-event post.
    /// </summary>
    public class KeyboardHost
    {
        public static readonly KeyboardHost macEventMonitorHandlerInst = new KeyboardHost();

        /// <summary>
        /// Posts a key down, then a key up, of the key.
        /// </summary>
        public void MacKeyPress(VirtualKeyCode key)
        {
            CGEvent.Post(new CGEvent((ushort)key, true));
            CGEvent.Post(new CGEvent((ushort)key, false));
        }
    }

    public class UserInterface
    {
        public static UserInterface Instance { get; } = new UserInterface();

        /// <summary>
        /// Writes a line to the program's log.
        /// </summary>
        public void RdmLog(string message)
        {
            ErrorLogger.Log(message, DebugLevel.Info, false);
        }
    }
}
