// Stand-in for the OS key-event post (Quartz event services' CGEventPost): a keyboard device that
// records each key event posted to it, in order, instead of sending it to the system.
using System.Collections.Generic;

namespace CoreGraphics
{
    public class CGEvent
    {
        private static readonly List<CGEvent> posted = new List<CGEvent>();

        public CGEvent(ushort virtualKey, bool keyDown)
        {
            this.VirtualKey = virtualKey;
            this.KeyDown = keyDown;
        }

        public bool KeyDown { get; }

        public ushort VirtualKey { get; }

        /// <summary>
        /// The events posted so far, oldest first.
        /// </summary>
        public static IReadOnlyList<CGEvent> Posted
        {
            get
            {
                lock (posted)
                {
                    return posted.ToArray();
                }
            }
        }

        public static void Post(CGEvent keyEvent)
        {
            lock (posted)
            {
                posted.Add(keyEvent);
            }
        }
    }
}
