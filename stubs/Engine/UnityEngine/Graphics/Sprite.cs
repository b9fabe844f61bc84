// Stand-in for Unity's Sprite: a rectangle of a texture with a pivot; a sprite loaded as art is a blank
// placeholder whose texture is made on first use.
namespace UnityEngine
{
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }
    public enum SpritePackingMode { Tight, Rectangle }

    public sealed class Sprite : Object
    {
        Texture2D _texture;
        Rect _rect;
        Vector2 normalizedPivot;

        Sprite() { _rect = new Rect(0, 0, 100, 100); normalizedPivot = new Vector2(0.5f, 0.5f); pixelsPerUnit = 100f; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default, bool generateFallbackPhysicsShape = false)
        {
            if (texture == null) { Debug.LogError("Sprite.Create: texture is null"); return null; }
            if (rect.x < 0 || rect.y < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
            {
                Debug.LogError($"Could not create sprite ({rect.x}, {rect.y}, {rect.width}, {rect.height}) from a {texture.width}x{texture.height} texture.");
                return null;
            }
            return new Sprite { _texture = texture, _rect = rect, normalizedPivot = pivot, pixelsPerUnit = pixelsPerUnit, border = border };
        }

        public Texture2D texture => _texture ??= new Texture2D((int)_rect.width, (int)_rect.height) { name = name };
        public Rect rect => _rect;
        public Rect textureRect => _rect;
        public Vector2 textureRectOffset => Vector2.zero;
        public Vector2 pivot => new Vector2(_rect.width * normalizedPivot.x, _rect.height * normalizedPivot.y);
        public float pixelsPerUnit { get; private set; }
        public Vector4 border { get; private set; }
        public bool packed => false;
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(_rect.width / pixelsPerUnit, _rect.height / pixelsPerUnit, 0f);
                var center = new Vector3((0.5f - normalizedPivot.x) * size.x, (0.5f - normalizedPivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
