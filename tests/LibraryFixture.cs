using IxsaTix;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Tests
{
    /// <summary>The README's example: a game of one's own on SharedGameBase, gamer services on.</summary>
    public class ExampleGame : SharedGameBase
    {
        public ProfileManagement Profiles = new ProfileManagement();
        public MenuScreen MainMenu;
        public MessageBoxScreen QuitBox;

        protected override void Initialize()
        {
            Profiles.Init();
            base.Initialize();
        }

        protected override void DoneWithInitialLoading(GameMode mode)
        {
            base.DoneWithInitialLoading(mode);
            MainMenu = new MenuScreen("MY GAME");
            MainMenu.Menu.Add("Play", item => GameModeManager.PushMenu(new FullScreenTimedNotify("Get ready!", 2, m => { })));
            MainMenu.Menu.Add("Quit", item =>
            {
                QuitBox = new MessageBoxScreen(DialogType.YesNo, CommonMessages.ConfirmExitGame);
                QuitBox.OnMessageAccepted = box => SharedGlobals.GameQuitRequested = true;
                GameModeManager.PushMenu(QuitBox);
            });
            GameModeManager.PushMenu(MainMenu);
        }
    }

    public class LibraryFixture : GameThread<ExampleGame>
    {
        public LibraryFixture() : base(() =>
        {
            // The stack is static: a game run before this one in the same process leaves its screens.
            while (GameModeManager.TopMenu() != null)
                GameModeManager.PopMenu();
            return new ExampleGame();
        }) { }

        /// <summary>Back to the example's main menu (game thread only).</summary>
        public void Home()
        {
            GameModeManager.PopToMenu(Game.MainMenu);
            Frames(1);
        }
    }

    [CollectionDefinition("Library")]
    public class LibraryCollection : ICollectionFixture<LibraryFixture> { }
}
