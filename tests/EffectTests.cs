/*
 * Checks the game's shader wrappers against the real graphics device that GameDriver creates. One
 * test sets every TelredorEffect property and then looks up two techniques by name, so it passes
 * only if no setter throws and both techniques are found. The other tests draw a box or the ball
 * model and then check either the colour at the centre of the screen or the texture bound to the
 * effect. DrawCentre is shared by the box tests: it clears the screen, resets the blend and depth
 * state, runs one draw and reads back a single pixel.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Rolling_Thunder.Tests
{
    public class EffectTests : IDisposable
    {
        private readonly GameDriver m_driver = new GameDriver();

        public void Dispose()
        {
            m_driver.Dispose();
        }

        [Fact]
        public void TelredorEffect_HasEveryParameterAndTechniqueItsSettersUse()
        {
            TelredorEffect effect = new TelredorEffect(m_driver.Game);
            effect.World = Matrix.Identity;
            effect.LightDirection = Vector4.One;
            effect.WorldViewProjection = Matrix.Identity;
            effect.View = Matrix.Identity;
            effect.Projection = Matrix.Identity;
            effect.EyeDirection = Vector4.One;
            effect.Texture = m_driver.Game.Content.Load<Texture2D>("textures/white");
            effect.SpecularColor = Vector4.One;
            effect.CameraPosition = Vector3.One;
            effect.CubeMap = m_driver.Game.Content.Load<TextureCube>("textures/lokskycube");
            effect.AmbientItensity = 1f;
            effect.DiffuseItensity = 1f;
            effect.AmbientColor = Vector4.One;
            effect.DiffuseColor = Vector4.One;
            effect.PointLightPosition = Vector3.One;
            effect.EnableCubeMap = true;
            effect.PointLightPower = 1f;
            effect.TileX = 2f;
            effect.TileY = 2f;
            Assert.NotNull(effect.GetEffect.Techniques["Technique1"]);
            Assert.NotNull(effect.GetEffect.Techniques["Opacity"]);
        }

        [Fact]
        public void TelredorBox_DrawsLitAndSeeThrough()
        {
            GraphicsDevice device = m_driver.Game.GraphicsDevice;
            Texture2D white = m_driver.Game.Content.Load<Texture2D>("textures/white");
            // The box is given (0, 0, -3), and the camera sits at the origin looking down -Z, so
            // the centre of the viewport falls on the box.
            TelredorBox box = new TelredorBox(m_driver.Game, Vector3.One, Vector3.Zero);
            box.Initialize(new Vector3(0, 0, -3), new Vector3(2, 1, 1), Vector3.Zero, ref white);
            Matrix view = Matrix.CreateLookAt(Vector3.Zero, -Vector3.UnitZ, Vector3.Up);
            // The 0.01 to 100 depth range keeps a box three units away inside the view volume.
            Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, device.Viewport.AspectRatio, 0.01f, 100f);

            // Both draws take the same arguments, so any difference at the centre pixel comes from
            // the draw path alone.
            Color[] opaque = DrawCentre(device, () => box.Draw(new GameTime(), ref view, ref projection, -Vector3.UnitZ, Vector3.Zero,
                new Vector3(0, 10, 0), 0.5f, Vector4.One, 1f, Vector4.One, 0.2f, false));
            Color[] seeThrough = DrawCentre(device, () => box.DrawWithTransparency(new GameTime(), ref view, ref projection, -Vector3.UnitZ, Vector3.Zero,
                new Vector3(0, 10, 0), 0.5f, Vector4.One, 1f, Vector4.One, 0.2f, false));

            // The background is cleared to black, so a bright red value can only come from the lit
            // box.
            Assert.True(opaque[0].R > 200, "lit box: " + opaque[0]);
            // The see-through box must add some red but less than the opaque one. For example, if
            // the opaque red is 230, the see-through red must be between 1 and 229.
            Assert.InRange(seeThrough[0].R, 1, opaque[0].R - 1);
        }

        [Fact]
        public void ShadedModel_TakesEachMeshItsOwnTextureFromTheList()
        {
            GraphicsDevice device = m_driver.Game.GraphicsDevice;
            ShadedModel model = new ShadedModel(m_driver.Game);
            model.Initialize(Vector3.Zero, Vector3.One, m_driver.Game.Content.Load<Model>("models/ball"), false);
            Texture2D first = new Texture2D(device, 1, 1);
            Texture2D second = new Texture2D(device, 1, 1);
            // Two separate 1 by 1 textures let Assert.Same tell which one was bound last.
            model.TextureList = new List<Texture2D> { first, second };
            Matrix view = Matrix.Identity;
            // Identity matrices are enough here, because the test checks the bound texture
            // parameter and not the pixels drawn.
            Matrix projection = Matrix.Identity;

            // After the draw, DiffuseTexture holds the last texture in the list, not the effect's
            // own Texture.
            model.Draw(new GameTime(), ref view, ref projection, -Vector3.UnitZ, Vector3.Zero, Vector3.Up, 0.5f, Vector4.One, 1f, Vector4.One, 0.2f, false, null);
            Assert.Same(second, model.Effect.GetEffect.Parameters["DiffuseTexture"].GetValueTexture2D());
            // The texture set directly on the effect is replaced again by the list during the
            // transparent draw.
            model.Effect.Texture = first;
            model.DrawWithTransparency(new GameTime(), ref view, ref projection, -Vector3.UnitZ, Vector3.Zero, Vector3.Up, 0.5f, Vector4.One, 1f, Vector4.One, 0.2f, false, null, 1f, 1f);
            Assert.Same(second, model.Effect.GetEffect.Parameters["DiffuseTexture"].GetValueTexture2D());
        }

        [Fact]
        public void ModelBox_IsDrawnWhereItWasMoved()
        {
            GraphicsDevice device = m_driver.Game.GraphicsDevice;
            Texture2D white = m_driver.Game.Content.Load<Texture2D>("textures/white");
            ModelBox moved = new ModelBox(m_driver.Game, Vector3.One, Vector3.Zero);
            // The box starts at x = 5, away from the centre, so the centre pixel is lit only if
            // the box is drawn at the position it was moved to.
            moved.Initialize(new Vector3(5, 0, -3), Vector3.One, Vector3.Zero, ref white);
            moved.Position = new Vector3(0, 0, -3);
            Matrix view = Matrix.CreateLookAt(Vector3.Zero, -Vector3.UnitZ, Vector3.Up);
            Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, device.Viewport.AspectRatio, 0.01f, 100f);
            Vector3 lookAt = -Vector3.UnitZ, camPos = Vector3.Zero, sunPos = new Vector3(0, 10, 0);
            Vector4 colour = Vector4.One;

            Color[] centre = DrawCentre(device, () => moved.DrawWithTransparency(new GameTime(), ref view, ref projection, ref lookAt, ref camPos, ref sunPos, 0.5f,
                ref colour, 1f, ref colour, 0.2f, false, white, 1f, 1f));
            // Any red above zero means the moved box covered the centre pixel.
            Assert.True(centre[0].R > 0, "moved box: " + centre[0]);
        }

        /// <summary>
        /// Clearing to black means any colour comes from the draw itself. Resetting blend and depth
        /// state stops an earlier draw's settings from carrying over. The pixel read is at half the
        /// viewport's width and height; in an 800 by 480 viewport that is (400, 240).
        /// </summary>
        private static Color[] DrawCentre(GraphicsDevice device, Action draw)
        {
            device.Clear(Color.Black);
            device.BlendState = BlendState.Opaque;
            device.DepthStencilState = DepthStencilState.Default;
            draw();
            Color[] pixel = new Color[1];
            device.GetBackBufferData(new Rectangle(device.Viewport.Width / 2, device.Viewport.Height / 2, 1, 1), pixel, 0, 1);
            return pixel;
        }
    }
}
