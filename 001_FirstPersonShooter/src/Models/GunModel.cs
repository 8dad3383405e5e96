/*
 * Loads the gun model once and draws it with a root transform built each frame from an origin
 * offset, rotation, scale and position, all public for callers to set. Draw applies these to the
 * root bone, copies the absolute bone transforms, picks a texture for each mesh by name, then
 * resets the root so the next frame starts from identity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace FirstPersonShooter.Models
{
    class GunModel : DrawableGameComponent
    {
        private ContentManager _content;
        public Model _model;
        public Matrix[] _boneTransforms;
        public Matrix rotation, position, scale;
        /// <summary>
        /// Translation applied before rotation, shifting the point the model rotates and scales
        /// around.
        /// </summary>
        public Vector3 originChange;

        public GunModel(Game game, ContentManager content) : base(game)
        {
            _content = content;
            _model = _content.Load<Model>(@"Models\gun");
            _boneTransforms = new Matrix[_model.Bones.Count];
            rotation = Matrix.Identity;
            scale = Matrix.Identity;
            position = Matrix.Identity;
            originChange = Vector3.Zero;
        }

        protected override void LoadGraphicsContent(bool loadAllContent)
        {
            base.LoadContent();
        }
        public override void Draw(GameTime gameTime)
        {
            Global.graphics.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            // XNA multiplies row vectors, so these factors take effect left to right: origin
            // offset, then rotation, scale and finally position.
            _model.Root.Transform *= Matrix.CreateTranslation(originChange);
            _model.Root.Transform *= rotation;
            _model.Root.Transform *= scale;
            _model.Root.Transform *= position;
            // ContentManager hands back the already loaded asset when the same name is requested
            // again, so these calls do not reread files each frame.
            Texture2D GunTexture = _content.Load<Texture2D>(@"Models\gunt");
            Texture2D AmmoTexture = _content.Load<Texture2D>(@"Models\gunAmmo");
            Texture2D PackTexture = _content.Load<Texture2D>(@"Models\backpack");

            // Must come after the root change so every bone's absolute matrix includes this
            // frame's transform.
            _model.CopyAbsoluteBoneTransformsTo(_boneTransforms);

            foreach (ModelMesh mesh in _model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = _boneTransforms[mesh.ParentBone.Index];
                    effect.View = View.viewMatrix;
                    // Names whose first four characters are Ammo, such as Ammo2, get the ammo
                    // texture, and the Length clamp stops Substring throwing on shorter names;
                    // only the exact name Gun gets the gun texture, and every other mesh gets the
                    // backpack texture.
                    if (mesh.Name.Substring(0, (int)MathHelper.Min(mesh.Name.Length, 4)) == "Ammo")
                    {
                        effect.Texture = AmmoTexture;
                    }
                    else if (mesh.Name == "Gun")
                    {
                        effect.Texture = GunTexture;
                    }
                    else
                    {
                        effect.Texture = PackTexture;
                    }
                    effect.TextureEnabled = true;
                    effect.Projection = View.projMatrix;
                    effect.EnableDefaultLighting();
                }

                mesh.Draw();

            }
            // Without this reset the multiplications above would stack onto the previous frame's
            // transform.
            _model.Root.Transform = Matrix.Identity;
        }
    }
}
