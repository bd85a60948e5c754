// Stand-in for UnityEngine's text setting enums (FontStyle, TextAnchor, HorizontalWrapMode, VerticalWrapMode).
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal
    }

    public enum TextAnchor
    {
        UpperLeft
    }

    public enum HorizontalWrapMode
    {
        Wrap
    }

    public enum VerticalWrapMode
    {
        Truncate
    }
}
