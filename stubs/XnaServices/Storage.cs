// Stand-in for XNA's Microsoft.Xna.Framework.Storage (the storage device and its selector dialog),
// which MonoGame does not have. This machine has one device, always connected.
using System;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        private static readonly StorageDevice thisMachine = new StorageDevice();

        private StorageDevice()
        {
        }

        public bool IsConnected { get { return true; } }

        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return BeginShowSelector(callback, state);
        }

        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            if (Guide.IsVisible)
                throw new GuideAlreadyVisibleException();
            return Operation.Completed(thisMachine, callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }
    }
}
