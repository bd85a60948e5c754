// Stand-in for UnityEngine.Canvas (the root of a UI), headless: nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}
