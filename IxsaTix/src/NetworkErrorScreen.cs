/*
 * Builds a one-button MessageBoxScreen whose text comes from the exception passed in. The static
 * GetErrorMessage matches the exception against known XNA networking and privilege types in a
 * fixed order and returns the first matching CommonMessages string. Anything unmatched gets the
 * generic unknown-error text.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;


namespace IxsaTix
{
    /// <summary>
    /// The pop-up dialog for exceptions related to multiplayer or user login.
    /// </summary>
    class NetworkErrorScreen : MessageBoxScreen
    {
        /// <summary>
        /// GetErrorMessage is static because it is evaluated as a base-constructor argument, before
        /// the instance exists.
        /// </summary>
        public NetworkErrorScreen(Exception e)
            : base(DialogType.Ok, GetErrorMessage(e))
        {
        }

        #region Custom Exception Messages

        ///
        /// Translates exceptions thrown into a User Interface error message.
        ///
        static string GetErrorMessage(Exception exception)
        {
            if (exception is GamerPrivilegeException)
            {
                // The same privilege exception gets the trial-mode message while the game runs as
                // a trial.
                if (Guide.IsTrialMode)
                {
                    return CommonMessages.ErrorTrialMode;
                }
                else
                {
                    return CommonMessages.ErrorGamerPrivilege;
                }
            }

            // A join error not listed below leaves the switch without returning and falls through
            // to the later type checks.
            NetworkSessionJoinException joinException = exception as NetworkSessionJoinException;
            if (joinException != null)
            {
                switch (joinException.JoinError)
                {
                    case NetworkSessionJoinError.SessionFull:
                        return CommonMessages.ErrorSessionFull;

                    case NetworkSessionJoinError.SessionNotFound:
                        return CommonMessages.ErrorSessionNotFound;

                    case NetworkSessionJoinError.SessionNotJoinable:
                        return CommonMessages.ErrorSessionNotJoinable;
                }
            }

            // This runs before the NetworkException check, so if an exception matches both, the
            // more specific message wins.
            if (exception is NetworkNotAvailableException)
            {
                return CommonMessages.ErrorNetworkNotAvailable;
            }

            if (exception is NetworkException)
            {
                return CommonMessages.ErrorNetwork;
            }

            // A null exception also lands here, because is and as both fail on null.
            return CommonMessages.ErrorUnknown;
        }

        #endregion
    }
}
