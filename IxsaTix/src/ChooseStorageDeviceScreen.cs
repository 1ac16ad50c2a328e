/*
 * Shows the storage-device selector, for one player when MyPlayer has a value, and keeps the
 * device the user picks. Update opens the selector once the guide is free, and
 * DoOperationCompleted turns the async result into FoundStorageDevice, left null when nothing
 * usable was chosen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace IxsaTix
{
    public class ChooseStorageDeviceScreen : AnimatedWaitForAsyncOperationScreen
    {
        public ChooseStorageDeviceScreen(PlayerIndex? ForPlayer, GameModeEvent OnCompleted)
            : base(null)
        {
            MyPlayer = ForPlayer;
            FoundStorageDevice = null;
            OnOperationCompleted = OnCompleted;
        }

        public override void Update(GameTime gameTime)
        {
            // MyAsyncResult stays null until a selector really opens, so if the guide is busy or
            // throws GuideAlreadyVisibleException, the attempt is simply repeated on the next
            // frame.
            if (!SafeGuide.IsVisible && MyAsyncResult == null )
            {
                try
                {
                    if (MyPlayer.HasValue)
                        MyAsyncResult = StorageDevice.BeginShowSelector(MyPlayer.Value, null, null);
                    else
                        MyAsyncResult = StorageDevice.BeginShowSelector(null, null);
                }
                catch (GuideAlreadyVisibleException)
                {
                }
            }

            base.Update(gameTime);
        }

        public override bool IsExclusive()
        {
            return false;
        }

        public override void Draw(GameTime gameTime)
        {
        }

        protected override void DoOperationCompleted()
        {
            StorageDevice SelectedDevice = StorageDevice.EndShowSelector(MyAsyncResult);

            // A device that was picked but is no longer connected counts as no selection.
            if (SelectedDevice == null || !SelectedDevice.IsConnected)
                FoundStorageDevice = null;
            else
            {
                FoundStorageDevice = SelectedDevice;
            }

            // The result is stored before the base call so it is already in place when the base
            // continues.
            base.DoOperationCompleted();
        }

        public StorageDevice FoundStorageDevice;
        public PlayerIndex? MyPlayer;

    }
}
