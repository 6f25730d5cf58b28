/*
 * Carries the IAsyncResult of a finished asynchronous call to event handlers, which can read it or
 * replace it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace GameFinder
{
    class OperationCompletedEventArgs : EventArgs
    {
        private IAsyncResult asyncResult;

        // Contains the IAsyncResult from an asynchronous method
        public IAsyncResult AsyncResult
        {
            get { return asyncResult; }
            set { asyncResult = value; }
        }

        public OperationCompletedEventArgs(IAsyncResult asyncResult)
        {
            this.asyncResult = asyncResult;
        }
    }
}
