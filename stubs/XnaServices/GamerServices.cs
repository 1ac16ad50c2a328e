// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices (console sign-in services and the system
// dialogs), which MonoGame does not have. One local gamer is signed in, nothing is ever bought, and
// the text-entry keyboard reads a line from standard input.
using System;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            SignedInGamer.SignIn(new SignedInGamer(PlayerIndex.One));
        }
    }

    public class GamerProfile
    {
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; }
    }

    public class SignedInGamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        internal SignedInGamer(PlayerIndex playerIndex) { PlayerIndex = playerIndex; }

        public PlayerIndex PlayerIndex { get; }

        internal static void SignIn(SignedInGamer gamer)
        {
            SignedIn?.Invoke(null, new SignedInEventArgs(gamer));
        }

        public IAsyncResult BeginGetProfile(AsyncCallback callback, object asyncState)
        {
            return Operation.Completed(new GamerProfile(), callback, asyncState);
        }

        public GamerProfile EndGetProfile(IAsyncResult result)
        {
            return ((Task<GamerProfile>)result).Result;
        }
    }

    public class GamerPrivilegeException : Exception
    {
    }

    public class GuideAlreadyVisibleException : Exception
    {
    }

    public static class Guide
    {
        private static volatile bool visible;

        /// <summary>Nothing was bought here: true unless a test sets it.</summary>
        public static bool IsTrialMode { get; set; } = true;

        public static bool IsVisible { get { return visible; } }

        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            if (visible)
                throw new GuideAlreadyVisibleException();
            visible = true;
            Console.WriteLine(title);
            Console.WriteLine(description);
            Console.WriteLine(defaultText);
            // End of input reads as null, which is a cancelled entry.
            var task = Task.Factory.StartNew(s => { string line = Console.ReadLine(); visible = false; return line; }, state);
            if (callback != null)
                task.ContinueWith(t => callback(t));
            return task;
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return ((Task<string>)result).Result;
        }
    }

    internal static class Operation
    {
        /// <summary>An operation that is complete when it is returned, with the caller's state.</summary>
        public static Task<T> Completed<T>(T value, AsyncCallback callback, object state)
        {
            var task = new Task<T>(s => value, state);
            task.RunSynchronously();
            callback?.Invoke(task);
            return task;
        }
    }
}
