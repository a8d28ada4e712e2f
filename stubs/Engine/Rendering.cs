// Stands in for the game engine's renderers (Renderer, SpriteRenderer, TrailRenderer): they keep
// their settings and report bounds; nothing is drawn.
using System;

namespace UnityEngine
{
    public enum SpriteMaskInteraction
    {
        None,
        VisibleInsideMask,
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;

        /// <summary>The sprite's size in world units times |lossyScale|, centred on the position.</summary>
        public Bounds bounds
        {
            get
            {
                Vector2 size = SpriteSize(ShownSprite);
                Vector3 scale = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(size.x * Math.Abs(scale.x), size.y * Math.Abs(scale.y), 0f));
            }
        }

        internal virtual Sprite ShownSprite => null;

        static Vector2 SpriteSize(Sprite sprite) => sprite == null ? Vector2.zero : sprite.rect.size / sprite.pixelsPerUnit;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public SpriteMaskInteraction maskInteraction;

        internal override Sprite ShownSprite => sprite;
    }

    public class TrailRenderer : Renderer
    {
    }
}
