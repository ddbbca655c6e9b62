// Stand-in for the Unity engine: a UI text, a plain field.
namespace UnityEngine.UI;

public class Text : Component
{
    public string text = "";
}
