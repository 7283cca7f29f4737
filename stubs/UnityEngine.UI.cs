// Plain stand-in for Unity's UI (UnityEngine.UI): the two screen components the controller uses. Nothing is drawn.
namespace UnityEngine.UI
{
    public class RawImage : Component { }

    public class Text : Component
    {
        public string text;
    }
}
