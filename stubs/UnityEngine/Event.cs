// Stand-in for UnityEngine.Event: the GUI event being handled (only the mouse position is kept).
namespace UnityEngine
{
    public class Event
    {
        public static Event current { get; set; } = new Event();

        public Vector2 mousePosition { get; set; }
    }
}
