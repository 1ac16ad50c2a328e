/*
 * Tracks signed-in gamers and their profiles. Init subscribes to the static sign-in and sign-out
 * events. A sign-in adds an entry and starts fetching the profile asynchronously, the fetch
 * callback fills the entry in, and a sign-out removes the first matching entry.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace IxsaTix
{
    public class SignedInGamerInfo
    {
        public SignedInGamer Gamer;
        public GamerProfile Profile;
    }

    public class ProfileManagement
    {
        public List<SignedInGamerInfo> SignedInGamerProfiles = new List<SignedInGamerInfo>();

        /// <summary>
        /// Each call adds another pair of subscriptions, after which every sign-in adds one entry
        /// per subscription.
        /// </summary>
        public void Init()
        {
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
        }

        private void OnGamerProfileGot(IAsyncResult result)
        {
            try
            {
                SignedInGamerInfo info = result.AsyncState as SignedInGamerInfo;
                // Any failure is swallowed, and Profile stays null.
                info.Profile = info.Gamer.EndGetProfile(result);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns null when no gamer at that index is listed or when its profile has not arrived.
        /// </summary>
        public GamerProfile GetProfileForPlayerIndex(PlayerIndex pi)
        {
            foreach (SignedInGamerInfo sii in SignedInGamerProfiles)
                if (sii.Gamer.PlayerIndex == pi)
                    return sii.Profile;
            return null;
        }

        #region signin/signout

        void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            try
            {
                SignedInGamerInfo slot = new SignedInGamerInfo();
                slot.Gamer = e.Gamer;
                // The entry is added before the fetch starts, so it exists with a null Profile
                // until the callback runs, or permanently if the fetch fails.
                SignedInGamerProfiles.Add(slot);
                e.Gamer.BeginGetProfile(new AsyncCallback(OnGamerProfileGot), slot);
            }
            catch (Exception)
            {
            }
        }

        void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            for (int i = 0; i < SignedInGamerProfiles.Count; i++)
                if (SignedInGamerProfiles[i].Gamer == e.Gamer)
                {
                    SignedInGamerProfiles.RemoveAt(i);
                    break;
                }
        }

        #endregion
    }
}
