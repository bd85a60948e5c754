// Stand-in for UnityEngine.UI.Extensions.HorizontalScrollSnap (pages side by side), headless.
namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : ScrollSnapBase
    {
    }
}
