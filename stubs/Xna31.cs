// Stands in for XNA 3.1 members MonoGame has only in the XNA 4 form: extension members mapping to it.
namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive
    }

    public enum SaveStateMode
    {
        None
    }

    public static class Xna31
    {
        /// <summary>
        /// renderTargetIndex is ignored here, while XNA 3.1 used it to choose a
        /// multiple-render-target slot.
        /// </summary>
        public static void SetRenderTarget(this GraphicsDevice device, int renderTargetIndex, RenderTarget2D renderTarget)
        {
            device.SetRenderTarget(renderTarget);
        }

        public static Texture2D GetTexture(this RenderTarget2D renderTarget)
        {
            return renderTarget;
        }

        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode, Matrix transformMatrix)
        {
            BlendState blend = blendMode == SpriteBlendMode.None ? BlendState.Opaque
                : blendMode == SpriteBlendMode.Additive ? BlendState.Additive : BlendState.AlphaBlend;
            spriteBatch.Begin(sortMode, blend, transformMatrix: transformMatrix);
        }

        /// <summary>
        /// options is ignored here, while XNA 3.1 took it as a Discard or NoOverwrite hint.
        /// </summary>
        public static void SetData<T>(this Texture2D texture, int level, Rectangle? rect, T[] data, int startIndex, int elementCount, SetDataOptions options) where T : struct
        {
            texture.SetData(level, rect, data, startIndex, elementCount);
        }
    }
}

namespace System.Threading
{
    public static class Xna31Thread
    {
        // The Xbox's hardware threads: nothing to pin on this machine.
        public static void SetProcessorAffinity(this Thread thread, int hardwareThread)
        {
        }
    }
}
