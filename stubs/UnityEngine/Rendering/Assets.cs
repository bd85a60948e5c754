// Stand-in for the plain UnityEngine assets Sprite, Font, TextAsset, Mesh and the MeshFilter component (data only, nothing drawn).
namespace UnityEngine
{
    /// <summary>A sprite asset: a name and its size in pixels (placeholder art, no texture).</summary>
    public class Sprite : Object
    {
        readonly Rect pixelRect;

        public Sprite()
        {
        }

        public Sprite(string name)
        {
            this.name = name;
        }

        public Rect rect { get { return pixelRect; } }
    }

    public class Font : Object
    {
        public Font()
        {
        }
    }

    public class TextAsset : Object
    {
    }

    public class Mesh : Object
    {
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh _mesh;

        public Mesh mesh
        {
            get { return _mesh; }
            set { _mesh = value; }
        }
    }
}
