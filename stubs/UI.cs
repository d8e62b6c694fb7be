// A stand-in for Unity's UI and TextMesh Pro: components that hold their values.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1f;
    }

    public class Text : Component
    {
        public string text;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text;
    }

    public class TMP_Dropdown : Component
    {
        public int value;
    }
}
