using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;

namespace LanneRia.Tests
{
    /// <summary>
    /// The title's cartoon look, seen in a frame of the start room that Game1 draws.
    /// </summary>
    [Collection("game")]
    public class DrawTests
    {
        readonly GameFixture fixture;
        public DrawTests(GameFixture fixture) { this.fixture = fixture; }

        // Draws a frame without presenting it and reads the back buffer where each world point lands.
        Color[] DrawAndRead(params Vector2[] points)
        {
            typeof(Game).GetMethod("Draw", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(fixture.Game, new object[] { new GameTime() });
            var device = fixture.Game.GraphicsDevice;
            return points.Select(point =>
            {
                Vector2 screen = Vector2.Transform(point, Camera.ScreenMatrix);
                var pixel = new Color[1];
                device.GetBackBufferData(new Rectangle((int)screen.X + device.Viewport.X, (int)screen.Y + device.Viewport.Y, 1, 1), pixel, 0, 1);
                return pixel[0];
            }).ToArray();
        }

        [Fact]
        public void TheCartoonLookKeepsThePlayersOwnColourAndGivesItABlackEdge()
        {
            fixture.StartNewGame();
            fixture.Frames(30);
            var player = GameManager.GetPlayer();
            Rectangle frame = player.Animator.GetTextureRectangle();
            Vector2 topLeft = player.spritePosition - player.spriteOrigin * player.spriteScale;
            Vector2 centre = topLeft + new Vector2(frame.Width, frame.Height) * player.spriteScale / 2;
            // Half a pixel below the sprite's bottom edge, on the floor the player stands on.
            Vector2 belowEdge = new Vector2(centre.X, topLeft.Y + frame.Height * player.spriteScale + 0.5f);

            Color[] plain = DrawAndRead(centre, belowEdge);
            GameManager.CartoonLook = true;
            Color[] cartoon;
            try { cartoon = DrawAndRead(centre, belowEdge); }
            finally { GameManager.CartoonLook = false; }

            Assert.NotEqual(Color.Black, plain[0]);
            Assert.Equal(plain[0], cartoon[0]);
            Assert.NotEqual(Color.Black, plain[1]);
            Assert.Equal(Color.Black, cartoon[1]);
        }
    }
}
