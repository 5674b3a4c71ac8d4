/*
 * Keeps a fixed ring of identically created textures so one can be written while another is in
 * use: Texture returns the current slot, Flip advances it and wraps to zero, and Dispose releases
 * every slot.
 */
using System;
using Microsoft.Xna.Framework.Graphics;


namespace SkinningModel
{
    public class FlipTexture2D : IDisposable
    {
        private Texture2D[] textures;
        private int index;

        public Texture2D Texture { get { return textures[index]; } }

        public FlipTexture2D(GraphicsDevice graphicsDevice, int width, int height,
            int numberLevels, TextureUsage usage, SurfaceFormat format, int numberTextures)
        {
            textures = new Texture2D[numberTextures];
            for (int i = 0; i < textures.Length; i++)
            {
                textures[i] = new Texture2D(graphicsDevice, width, height,
                    numberLevels, usage, format);
            }
        }

        /// <summary>
        /// Defaults to two textures, giving a plain double buffer.
        /// </summary>
        public FlipTexture2D(GraphicsDevice graphicsDevice, int width, int height,
            int numberLevels, TextureUsage usage, SurfaceFormat format)
            : this(graphicsDevice, width, height, numberLevels, usage, format, 2)
        { }

        public void Flip()
        {
            // The index is incremented before the bound check, so with the default two textures
            // successive calls give 1, 0, 1, 0.
            if (++index >= textures.Length)
            {
                index = 0;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                for (int i = 0; i < textures.Length; i++)
                {
                    // Slots are nulled after disposal, so calling Dispose again skips them.
                    if (textures[i] != null)
                    {
                        textures[i].Dispose();
                        textures[i] = null;
                    }
                }
            }
        }
    }
}
