// Stand-in for the Unity engine: the sprite types. They keep sizes and draw nothing.
namespace UnityEngine
{
    public class Texture2D
    {
        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Takes the size from the PNG's IHDR chunk: width and height, big-endian, at bytes 16 and 20.
        public bool LoadImage(byte[] data)
        {
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }

        // Nothing is drawn, so the pixels are not kept.
        public void SetPixels(Color[] colors)
        {
        }

        public void Apply()
        {
        }
    }

    public class Sprite
    {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        // The pivot is taken as the centre, where Physics.Raycast puts the box.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class BoxCollider : Component
    {
    }
}
