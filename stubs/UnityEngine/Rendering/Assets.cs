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

        public Sprite(string name, Rect rect)
        {
            this.name = name;
            pixelRect = rect;
        }

        public Rect rect { get { return pixelRect; } }
    }

    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            data = System.Text.Encoding.UTF8.GetBytes(text ?? "");
        }

        public TextAsset(byte[] bytes)
        {
            data = bytes ?? new byte[0];
        }

        public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }

        public byte[] bytes { get { return (byte[])data.Clone(); } }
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
