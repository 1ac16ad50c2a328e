using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace IxsaTix
{

    /// <summary>
    /// A Simple Async screen that calls a system event at completion
    /// </summary>
    public class AsyncOperationScreenBase : GameMode
    {
        public AsyncOperationScreenBase(IAsyncResult asyncResult)
        {
            MyAsyncResult = asyncResult;
        }

        public IAsyncResult AsyncResult{ get{ return MyAsyncResult; } }

        public override void Update(GameTime gameTime)
        {
            if ((MyAsyncResult != null) && MyAsyncResult.IsCompleted)
            {
                //Warning. DoOperationCompleted may call us indirectly so go away from shared data
                GameModeManager.PopMenu();
                DoOperationCompleted();
                // The result is cleared so completion runs only once.
                MyAsyncResult = null;
            }
        }

        protected virtual void DoOperationCompleted(){}

        protected IAsyncResult MyAsyncResult;
    }

    //Animates a menu to wait until we do something.
    public class AnimatedWaitForAsyncOperationScreen : AsyncOperationScreenBase
    {
        public GameMode.GameModeEvent OnOperationCompleted;

        public AnimatedWaitForAsyncOperationScreen(IAsyncResult asyncResult) :
            base(asyncResult)
        {}

        protected override void DoOperationCompleted()
        {
            if (OnOperationCompleted != null)
            {
                OnOperationCompleted(this);
            }
        }
    }
}
