// Stand-in for UnityEngine.UI.Extensions.VerticalScrollSnap (pages stacked), headless.
namespace UnityEngine.UI.Extensions
{
    public class VerticalScrollSnap : ScrollSnapBase
    {
    }
}
