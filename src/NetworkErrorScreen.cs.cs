/*
 * Turns a caught network exception into a localized message and shows it in a popup message box
 * without the standard accept/cancel usage text. The exception is logged and mapped inside the
 * base constructor call, so the text is fixed before the popup is built.
 */
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace GameFinder
{
    /// <summary>
    /// A popup error message box, used to display system errors.
    /// </summary>
    class NetworkErrorScreen : MessageBoxScreen
    {
        public NetworkErrorScreen(Exception exception)
            : base(GetErrorMessage(exception), false)
        {
        }


        static string GetErrorMessage(Exception exception)
        {
            Trace.WriteLine("Network operation threw " + exception);

            // The checks run in order and the first match wins, so the not-available case is
            // tested before the general NetworkException branch and keeps its own message.
            if (exception is GamerPrivilegeException)
            {
                // A privilege failure while in trial mode gets the trial message instead of the
                // privilege one.
                if (Guide.IsTrialMode)
                    return Resources.ErrorTrialMode;
                else
                    return Resources.ErrorGamerPrivilege;
            }
            else if (exception is NetworkSessionJoinException)
            {
                NetworkSessionJoinException networkSessionJoinException =
                    exception as NetworkSessionJoinException;

                // Join errors other than these three fall out of the switch and reach the
                // unknown-error message at the end.
                switch (networkSessionJoinException.JoinError)
                {
                    case NetworkSessionJoinError.SessionFull:
                        return Resources.ErrorSessionFull;
                    case NetworkSessionJoinError.SessionNotFound:
                        return Resources.ErrorSessionNotFound;
                    case NetworkSessionJoinError.SessionNotJoinable:
                        return Resources.ErrorSessionNotJoinable;
                }
            }
            else if (exception is NetworkNotAvailableException)
            {
                return Resources.ErrorNetworkNotAvailable;
            }
            else if (exception is NetworkException)
            {
                return Resources.ErrorNetwork;
            }

            return Resources.ErrorUnknown;
        }
    }
}
