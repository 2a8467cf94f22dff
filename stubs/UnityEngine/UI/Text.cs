// Stand-in for UnityEngine.UI.Text (a uGUI text element); the mod only imports the namespace.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; }
    }
}
