using IxsaTix;
using Microsoft.Xna.Framework.Input;
using PixelatedHoverboardShooter;
using Xunit;

namespace Tests
{
    public class HoverboardFixture : GameThread<HoverboardGame>
    {
        public HoverboardFixture() : base(() => new HoverboardGame()) { }
    }

    [CollectionDefinition("Hoverboard")]
    public class HoverboardCollection : ICollectionFixture<HoverboardFixture> { }

    [Collection("Hoverboard")]
    public class GameJobsTests
    {
        readonly HoverboardFixture g;
        public GameJobsTests(HoverboardFixture fixture) { g = fixture; }

        [Fact]
        public void StartShowsTheTitleScreen()
        {
            g.Run(() =>
            {
                Assert.IsType<TitleScreen>(GameModeManager.TopMenu());
                g.Press(Keys.Enter);
                Assert.Same(Globals.GameplayScreen, GameModeManager.TopMenu());
            });
        }
    }
}
