/*
 * Loads the frame textures of four animated effects once, in the constructor, and keeps them in
 * arrays. The public methods then hand a cached array to each new Effect for a poof or an
 * explosion at a given position. Frame files are found by a fixed naming pattern, and any frame
 * the texture manager cannot find is left out.
 */
using FirstPersonShooter.Models;
using GameEngine.Graphics;
using RawResources;
using System.Numerics;

namespace FirstPersonShooter.Factories
{
    public class EffectsFactory
    {
        #region fields

        private readonly IRawContentManager rawContentManager;
        private readonly TextureManager textureManager;

        private Texture[] poofTextures;
        private Texture[] explosionTextures;
        private Texture[] fireTextures;
        private Texture[] chemicalExplosionTextures;

        #endregion

        #region ctor

        public EffectsFactory(IRawContentManager rawContentManager, TextureManager textureManager)
        {
            this.rawContentManager = rawContentManager;
            this.textureManager = textureManager;

            this.poofTextures = this.GetTextures(textureManager, "poof", 10);
            this.explosionTextures = this.GetTextures(textureManager, "explosion", 10);
            this.fireTextures = this.GetTextures(textureManager, "fire", 6);
            this.chemicalExplosionTextures = this.GetTextures(textureManager, "chemical explosion", 10);
        }

        #endregion

        #region private
        /// <summary>
        /// Builds names such as "graphics/effects/poof 01.png". The "0#" format pads 1 to "01",
        /// while 10 stays "10". Missing frames are skipped, so the array can be shorter than frames
        /// or even empty.
        /// </summary>
        private Texture[] GetTextures(TextureManager textureManager, string name, int frames)
        {
            var result = new List<Texture>();

            for (int i = 1; i <= frames; i++)
            {
                var number = i.ToString("0#");
                var texture = textureManager.GetTextureByName("graphics/effects/" + name + " " + number + ".png");
                if (texture != null)
                    result.Add(texture);
            }

            return result.ToArray();
        }

        #endregion

        #region public

        /// <summary>
        /// Passes the same cached poof array to every Effect it creates, with a speed of 20 and 0
        /// damage.
        /// </summary>
        public Effect GetPoofEffect(Vector3 position)
        {
            var speed = 20;
            var textures = this.poofTextures;

            return new Effect(EffectType.Poof, position, textures, speed, 16, 32, 0);
        }

        /// <summary>
        /// Uses the same speed as the poof effect but its own numeric arguments, and passes the
        /// caller's damage through.
        /// </summary>
        public Effect GetExplosionEffect(Vector3 position, int damage)
        {
            var speed = 20;
            var textures = this.explosionTextures;

            return new Effect(EffectType.Explosion, position, textures, speed, 32, 128, damage);
        }

        #endregion
    }
}
