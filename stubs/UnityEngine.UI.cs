// Stand-in for Unity's UI (UnityEngine.UI): an image's sprite and fill, a text's string.
namespace UnityEngine.UI;

public class Image : Component
{
    public Sprite sprite;
    public float fillAmount;
}

public class Text : Component
{
    public string text;
}
