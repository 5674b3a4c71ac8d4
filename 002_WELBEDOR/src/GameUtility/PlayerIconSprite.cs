/*
 * Draws a floating marker for each player as layered textured quads in 3D: a back plate, the
 * player icon, an extra front layer for a parent, and a name plate for every slot except index 0.
 * LoadContent creates one IconState per player, RegistData fills a slot while the marker is
 * inactive, and StartIconAnimation fades the icons in. Each Update then pulses the back plates and
 * spins parent icons until StopIconAnimation starts a fade-out, which hides every slot and clears
 * isActive. All quads share one Data object, so each draw rewrites its texture coordinates and
 * scale just before drawing.
 */
#region Using

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using WELBEDOR.GameBase;
using WELBEDOR.GameManager;

#endregion

namespace WELBEDOR.GameUtility
{
    public class PlayerIconSprite : Billboard
    {
        #region Fields

        /// <summary>
        /// Degrees in a full turn, spread over rotateIconTime to get the spin rate.
        /// </summary>
        private const float maxDegrees = 360.0f;

        /// <summary>
        /// The values double as row indices into cutTexturePos, so their order must match that
        /// table.
        /// </summary>
        private enum IconType : int
        {
            Parent = 0,
            ParentBack,
            ParentFront,
            Child,
            ChildBack
        }

        /// <summary>
        /// Base offset that RegistData adds to myPosition or otherPosition before rotating about Y.
        /// </summary>
        private Vector3 defaultPosition = new Vector3(0, 25, 40);
        private readonly Vector3 otherPosition = new Vector3(0, 18, 12);
        private readonly Vector3 namePosition = new Vector3(0, -1.5f, 0);
        private readonly Vector3 myPosition = new Vector3(0, 6f, 20);

        // 戦士アイコンのS.
        private readonly Vector2 iconSize = new Vector2(5, 5);
        // 自分の名前S.
        private readonly Vector2 fontSize = new Vector2(20, 20);
        // 相手の名前S.
        private readonly Vector2 bigFontSize = new Vector2(26, 26);
        // デフォルト背景S.
        private readonly Vector2 backImageSize = new Vector2(6, 6);

        private readonly TimeSpan fadeInTime = TimeSpan.FromMilliseconds(170);
        private readonly TimeSpan fadeOutTime = TimeSpan.FromMilliseconds(170);
        private readonly TimeSpan backFadeInTime = TimeSpan.FromMilliseconds(500);
        private readonly TimeSpan backFadeOutTime = TimeSpan.FromMilliseconds(250);
        private readonly TimeSpan rotateIconTime = TimeSpan.FromMilliseconds(2000);

        // アイコンテクスチャの切り取り座標.
        private readonly Vector2[,] cutTexturePos = new Vector2[5, 4]
        {      
            {new Vector2(0.00f, 0.0f), new Vector2(0.25f, 0), new Vector2(0.00f, 0.5f), new Vector2(0.25f, 0.5f) },
            {new Vector2(0.25f, 0.0f), new Vector2(0.50f, 0), new Vector2(0.25f, 0.5f), new Vector2(0.50f, 0.5f) },
            {new Vector2(0.50f, 0.0f), new Vector2(0.75f, 0), new Vector2(0.50f, 0.5f), new Vector2(0.75f, 0.5f) },
            {new Vector2(0.00f, 0.5f), new Vector2(0.25f, 0.5f), new Vector2(0.00f, 1), new Vector2(0.25f, 1) },
            {new Vector2(0.25f, 0.5f), new Vector2(0.50f, 0.5f), new Vector2(0.25f, 1), new Vector2(0.50f, 1) }
        };

        // フォントテクスチャの切り取り座標.
        private readonly Vector2[] cutFontTexturePos = new Vector2[4]
        {
            new Vector2(0,0), new Vector2(1,0), new Vector2(0,1), new Vector2(1,1)
        };

        private ContentManager content;

        /// <summary>
        /// A single quad reused for every layer of every icon; its texture coordinates and scale
        /// are overwritten before each draw.
        /// </summary>
        private Data iconData;
        /// <summary>
        /// One entry per player, indexed like nameTexture; slot 0 gets myPosition and no name
        /// plate.
        /// </summary>
        private IconState[] iconState;

        private Texture2D iconTexture;

        /// <summary>
        /// Elapsed time of the current icon fade-in or fade-out; it is zeroed at each start and
        /// end.
        /// </summary>
        private TimeSpan timeCounter;
        /// <summary>
        /// Elapsed time of the current back-plate rise or fall.
        /// </summary>
        private TimeSpan backFadeTimeCounter;

        private Texture2D[] nameTexture;

        /// <summary>
        /// Per-player animation state. rotateZ is the parent spin in degrees and rotateY the Y
        /// angle in degrees given to RegistData. alpha is the icon opacity and backImageAlpha the
        /// back-plate opacity, both kept between 0 and 1. isShow and rotateY keep their default
        /// values until RegistData sets them.
        /// </summary>
        public class IconState
        {
            public bool isShow;
            public bool isParent;
            public float rotateZ;
            public float rotateY;
            public Matrix rotateMtx;
            public float backImageAlpha;
            public float alpha;
            public Vector3 position;

            public IconState()
            {
                isParent = false;
                rotateZ = 0;
                rotateMtx = Matrix.Identity;
                backImageAlpha = 0.0f;
                position = Vector3.Zero;
             }
         }

         /// <summary>
         /// isActive gates drawing, the pulse and spin, and RegistData; isFadeIn and isFadeOut mark
         /// the entry and exit fades; isBackFadeIn says whether the back plate is rising or
         /// falling.
         /// </summary>
         private bool isFadeIn;
         private bool isFadeOut;
         private bool isActive;
         private bool isBackFadeIn;

         #endregion

        #region Constructor

        public PlayerIconSprite(Matrix view, Matrix projection)
            : base(view, projection)
        {
        }

        #endregion

        #region Load & Dispose

        /// <summary>
        /// Must run before RegistData or Update, because it creates the shared quad and iconState
        /// with GameRule.PlayerNumber slots.
        /// </summary>
        public override void LoadContent(ScreenManager screenManager)
        {
            content = new ContentManager(screenManager.Game.Services, "Content");

            iconTexture = content.Load<Texture2D>("Game2DTexture\\Icon_GamePlayer");
            isActive = false;

            // A textured BasicEffect shared by all quads; DrawPolygon switches its Texture for
            // each draw.
            Effect = new BasicEffect(screenManager.GraphicsDevice, null);
            Effect.TextureEnabled = true;

            iconData = new Data();

            iconState = new IconState[GameRule.PlayerNumber];
            for (int i = 0; i < iconState.Length; i++)
            {
                iconState[i] = new IconState();
            }

            base.LoadContent(screenManager);
        }

        /// <summary>
        /// Unloads the content manager's textures and releases the effect, nulling both so a second
        /// call skips them.
        /// </summary>
        public override void Dispose()
        {
            if (content != null)
            {
                content.Unload();
                content.Dispose();
                content = null;
            }

            if (Effect != null)
            {
                Effect.Dispose();
                Effect = null;
            }

            base.Dispose();
        }

        #endregion

        #region Function

        /// <summary>
        /// Copies the array, so later changes to the caller's array don't change which texture a
        /// slot uses; the textures themselves are shared. Draw reads nameTexture[i] for every shown
        /// slot except 0, so this must be called with enough entries first.
        /// </summary>
        public void SetNameTexture(Texture2D[] texture)
        {
            nameTexture = new Texture2D[texture.Length];
            for (int i = 0; i < texture.Length; i++)
            {
                nameTexture[i] = texture[i];
            }
        }

        /// <summary>
        /// Ignored while active. Both alphas start at zero, so the slot appears through the
        /// fade-in.
        /// </summary>
        public void RegistData(int index, bool isParent,float rotateY)
        {
            if (!isActive)
            {
                iconState[index].isShow = true;
                iconState[index].rotateY = rotateY;
                if (isParent)
                {
                    iconState[index].isParent = true;
                }
                else
                {
                    iconState[index].isParent = false;
                }

                // The offset is rotated about Y by rotateY degrees. For example, slot 0 at 0
                // degrees lands at (0, 31, 60); another slot lands at (0, 43, 52), which becomes
                // (0, 43, -52) at 180 degrees.
                Matrix rot = Matrix.CreateRotationY(MathHelper.ToRadians(rotateY));
                if (index == 0)
                {
                    iconState[index].position = Vector3.Transform(this.defaultPosition + myPosition, rot);
                }
                else
                {
                    iconState[index].position = Vector3.Transform(this.defaultPosition + otherPosition, rot);
                }

                iconState[index].alpha = 0.0f;
                iconState[index].backImageAlpha = 0.0f;
            }
        }

        /// <summary>
        /// Does nothing if already active, so a restart happens only after a fade-out has finished.
        /// Both timers are zeroed so the fade-in and the first plate rise start fresh.
        /// </summary>
        public void StartIconAnimation()
        {
            if (!isActive)
            {
                isActive = true;
                isFadeIn = true;
                isBackFadeIn = true;
                backFadeTimeCounter = TimeSpan.Zero;
                timeCounter = TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Cancelling a running fade-in and zeroing its timer gives the fade-out its full duration
        /// from the current alpha. Back plates vanish at once instead of fading.
        /// </summary>
        public void StopIconAnimation()
        {
            if (isActive)
            {
                isFadeOut = true;
                if (isFadeIn)
                {
                    isFadeIn = false;
                    timeCounter = TimeSpan.Zero;
                }
                for (int i = 0; i < iconState.Length; i++)
                {
                    iconState[i].backImageAlpha = 0.0f;
                }
            }
        }

        /// <summary>
        /// Selects the atlas cell for a layer by copying that row's four corners onto the shared
        /// quad.
        /// </summary>
        private void SetTextureCoordinate(IconType type)
        {
            iconData.vertex[0].TextureCoordinate = cutTexturePos[(int)type, 0];
            iconData.vertex[1].TextureCoordinate = cutTexturePos[(int)type, 1];
            iconData.vertex[2].TextureCoordinate = cutTexturePos[(int)type, 2];
            iconData.vertex[3].TextureCoordinate = cutTexturePos[(int)type, 3];
        }

        private void FadeInIcon(GameTime gameTime)
        {
            // Each step is elapsed / 170 ms. A 16 ms frame adds about 0.094, so alpha reaches 1 in
            // about eleven frames. Hidden slots are raised too but are not drawn.
            float addAlpha = (1.0f / (float)fadeInTime.TotalMilliseconds) * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            timeCounter = timeCounter + gameTime.ElapsedGameTime;
            for (int i = 0; i < iconState.Length; i++)
            {
                iconState[i].alpha = iconState[i].alpha + addAlpha;

                if (iconState[i].alpha >= 1.0f)
                {
                    iconState[i].alpha = 1.0f;
                }
            }

            // After the full duration every alpha is forced to 1, so rounding leaves no icon short
            // of opaque, and the back-plate pulse may begin.
            if (timeCounter >= this.fadeInTime)
            {
                for (int i = 0; i < iconState.Length; i++)
                {
                    iconState[i].alpha = 1.0f;
                }

                timeCounter = TimeSpan.Zero;
                isFadeIn = false;
            }
        }

        private void FadeOutIcon(GameTime gameTime)
        {
            // Each frame subtracts elapsed / 170 ms, clamped at zero.
            float subAlpha = (1.0f / (float)this.fadeInTime.TotalMilliseconds) * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            timeCounter = timeCounter + gameTime.ElapsedGameTime;
            for (int i = 0; i < iconState.Length; i++)
            {
                iconState[i].alpha = iconState[i].alpha - subAlpha;

                if (iconState[i].alpha <= 0.0f)
                {
                    iconState[i].alpha = 0.0f;
                }
            }

            // At the end every slot is hidden and its spin reset. Clearing isActive stops drawing
            // and lets RegistData and StartIconAnimation act again.
            if (timeCounter >= fadeInTime)
            {
                for (int i = 0; i < iconState.Length; i++)
                {
                    iconState[i].isShow = false;
                    iconState[i].alpha = 0.0f;
                    iconState[i].rotateZ = 0.0f;
                }

                timeCounter = TimeSpan.Zero;
                isActive = false;
                isFadeOut = false;
            }
        }

        /// <summary>
        /// Pulses the back plates of shown slots. Alpha rises by elapsed / 500 ms until 500 ms have
        /// passed, then falls by elapsed / 250 ms for 250 ms, and the cycle repeats; the timer is
        /// zeroed at each flip.
        /// </summary>
        private void FadeBackIcon(GameTime gameTime)
        {
            if (isBackFadeIn)
            {
                backFadeTimeCounter = backFadeTimeCounter + gameTime.ElapsedGameTime;
                float addAlpha = (1.0f / (float)this.backFadeInTime.TotalMilliseconds) * (float)gameTime.ElapsedGameTime.TotalMilliseconds;//時間で除算する事で、加える値を決めている。

                for (int i = 0; i < iconState.Length; i++)
                {
                    if (iconState[i].isShow)
                    {
                        iconState[i].backImageAlpha = iconState[i].backImageAlpha + addAlpha;

                        if (iconState[i].backImageAlpha >= 1.0f)
                        {
                            iconState[i].backImageAlpha = 1.0f;
                        }
                    }
                }

                if (backFadeTimeCounter >= backFadeInTime)
                {
                    backFadeTimeCounter = TimeSpan.Zero;
                    isBackFadeIn = false;
                }
            }
            else
            {
                backFadeTimeCounter = backFadeTimeCounter + gameTime.ElapsedGameTime;
                float subAlpha = (1.0f / (float)this.backFadeOutTime.TotalMilliseconds) * (float)gameTime.ElapsedGameTime.TotalMilliseconds;//時間で除算する事で、引く値を決めている。

                for (int i = 0; i < iconState.Length; i++)
                {
                    if (iconState[i].isShow)
                    {
                        iconState[i].backImageAlpha = iconState[i].backImageAlpha - subAlpha;

                        if (iconState[i].backImageAlpha <= 0.0f)
                        {
                            iconState[i].backImageAlpha = 0.0f;
                        }
                    }
                }

                if (backFadeTimeCounter >= backFadeOutTime)
                {
                    backFadeTimeCounter = TimeSpan.Zero;
                    isBackFadeIn = true;
                }
            }
        }

        private void RotateParentIcon(GameTime gameTime)
        {
            for (int i = 0; i < iconState.Length; i++)
            {
                if (iconState[i].isParent)
                {
                    // 0.18 degrees per millisecond, about 3 degrees in a 16.7 ms frame, so one
                    // turn takes 2 seconds; the angle wraps to 0 at -360 to stay bounded.
                    float AddDegree = maxDegrees / (float)rotateIconTime.TotalMilliseconds;
                    iconState[i].rotateZ -= AddDegree * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                    if (iconState[i].rotateZ <= -360)
                    {
                        iconState[i].rotateZ = 0;
                    }
                }
            }
        }

        public override void Update(GameTime gameTime, Matrix view, Matrix projection)
        {
            // Fade-out wins over fade-in: StopIconAnimation cancels any running fade-in.
            if (!isFadeOut)
            {
                if (isFadeIn)
                {
                    FadeInIcon(gameTime);
                }
            }

            if (!isFadeIn)
            {
                if (isFadeOut)
                {
                    FadeOutIcon(gameTime);
                }
            }

            // Back plates pulse only when neither fade is running, while parent icons also spin
            // during the fades.
            if (isActive)
            {
                if (!isFadeIn && !isFadeOut)
                {
                    FadeBackIcon(gameTime);
                }

                RotateParentIcon(gameTime);
            }

            base.Update(gameTime, view, projection);
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws only while active. Blend state is set for the pass and afterwards returned to
        /// disabled with One/One, so later drawing sees that state.
        /// </summary>
        public override void Draw(GameTime gameTime, ScreenManager screenManager)
        {
            if (isActive)
            {
                screenManager.GraphicsDevice.VertexDeclaration = VertexDeclaration;

                GraphicsDevice device = screenManager.GraphicsDevice;
                device.RenderState.AlphaBlendEnable = true;
                device.RenderState.AlphaSourceBlend = Blend.SourceAlpha;
                device.RenderState.AlphaDestinationBlend = Blend.InverseSourceAlpha;

                Effect.Begin();
                Effect.CurrentTechnique.Passes[0].Begin();

                for (int i = 0; i < iconState.Length; i++)
                {
                    if (iconState[i].isShow)
                    {
                        Vector3 pos = iconState[i].position;

                        // The back plate sits at the slot position. Each following layer moves 0.1
                        // further along Z, and the name plate moves another 1.0 plus namePosition,
                        // so the layers never share a plane.
                        Matrix transBackMtx = Matrix.CreateTranslation(pos);
                        Matrix rotZMtx = Matrix.CreateRotationZ(MathHelper.ToRadians(iconState[i].rotateZ));

                        // 親のバック
                        if (iconState[i].isParent)
                        {
                            // Parent plates use backImageSize (6) and child plates iconSize (5);
                            // both take the pulsing backImageAlpha.
                            DrawIcon(Effect, device, IconType.ParentBack, transBackMtx, iconData, backImageSize, iconState[i].backImageAlpha);
                        }
                        else // 子のバック
                        {
                            DrawIcon(Effect, device, IconType.ChildBack, transBackMtx, iconData, iconSize, iconState[i].backImageAlpha);
                        }

                        pos.Z += 0.1f;
                        Matrix transIconMtx = Matrix.CreateTranslation(pos);

                        // 親
                        if (iconState[i].isParent)
                        {
                            DrawIcon(Effect, device, IconType.Parent, transIconMtx, rotZMtx, iconData, iconSize, iconState[i].alpha);
                        }
                        else // 子
                        {
                            DrawIcon(Effect, device, IconType.Child, transIconMtx, iconData, iconSize, iconState[i].alpha);
                        }

                        pos.Z += 0.1f;
                        Matrix transIconMtx2 = Matrix.CreateTranslation(pos);
                        // 親のフロント
                        if (iconState[i].isParent)
                        {
                            // The front layer spins with the parent icon but uses the back-plate
                            // alpha, so it pulses with the plate.
                            DrawIcon(Effect, device, IconType.ParentFront, transIconMtx2, rotZMtx, iconData, iconSize, iconState[i].backImageAlpha);
                        }

                        pos.Z += 1.0f;
                        // Slot 0 gets no name plate. Other slots use fontSize, or bigFontSize when
                        // rotateY is exactly 180, and follow the icon's alpha.
                        Matrix transNameMtx = Matrix.CreateTranslation(pos + namePosition);

                        // 名前
                        if (i != 0)
                        {
                            // 名前表示時はサイズ変更.
                            if (iconState[i].rotateY != 180.0f)
                                DrawFont(Effect, device, nameTexture[i], transNameMtx, iconData, fontSize, iconState[i].alpha);
                            else
                                DrawFont(Effect, device, nameTexture[i], transNameMtx, iconData, bigFontSize, iconState[i].alpha);
                        }
                    }
                }

                Effect.CurrentTechnique.Passes[0].End();
                Effect.End();

                device.RenderState.AlphaBlendEnable = false;
                device.RenderState.AlphaSourceBlend = Blend.One;
                device.RenderState.AlphaDestinationBlend = Blend.One;
            }

            base.Draw(gameTime, screenManager);
        }

        /// <summary>
        /// Overload for layers that don't spin; it passes an identity rotation.
        /// </summary>
        private void DrawIcon(BasicEffect effect, GraphicsDevice graphics, IconType type, Matrix transMtx, Data data, Vector2 scale, float alpha)
        {
            DrawIcon(effect, graphics, type, transMtx, Matrix.Identity, data, scale, alpha);
        }

        private void DrawIcon(BasicEffect effect, GraphicsDevice graphics, IconType type, Matrix transMtx, Matrix rotateMtx, Data data, Vector2 scale, float alpha)
        {
            SetTextureCoordinate(type);
            DrawPolygon(effect, graphics, iconTexture, transMtx, rotateMtx, data, scale, alpha);
        }

        /// <summary>
        /// Maps the whole name texture onto the shared quad; the next DrawIcon overwrites these
        /// coordinates again.
        /// </summary>
        private void DrawFont(BasicEffect effect, GraphicsDevice graphics, Texture2D texture, Matrix transMtx, Data data, Vector2 scale, float alpha)
        {
            data.vertex[0].TextureCoordinate = this.cutFontTexturePos[0];
            data.vertex[1].TextureCoordinate = this.cutFontTexturePos[1];
            data.vertex[2].TextureCoordinate = this.cutFontTexturePos[2];
            data.vertex[3].TextureCoordinate = this.cutFontTexturePos[3];

            DrawPolygon(effect, graphics, texture, transMtx, Matrix.Identity, data, scale, alpha);
        }

        /// <summary>
        /// Applies the scale to the shared quad and calls UpdateVertex. It then binds the texture
        /// and passes the vertices, the inherited view and projection, and the alpha to
        /// DrawPrimitive.
        /// </summary>
        private void DrawPolygon(BasicEffect effect, GraphicsDevice graphics, Texture2D texture, Matrix transMtx, Matrix rotateMtx, Data data, Vector2 scale, float alpha)
        {
            data.scaleX = scale.X;
            data.scaleY = scale.Y;
            data.UpdateVertex();

            effect.Texture = texture;
            DrawPrimitive(graphics, transMtx, rotateMtx, view, projection, data.vertex, alpha, Vector3.One);
        }

        #endregion
    }
}
