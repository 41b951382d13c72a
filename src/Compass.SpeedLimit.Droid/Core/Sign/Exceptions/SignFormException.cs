/*
 * Signals invalid sign form input; its message is user-facing text, like "Please select a Status".
 */
using System;

namespace Compass.SpeedLimit.Droid.Core.Sign.Exceptions
{
    public class SignFormException : Exception
    {
        public SignFormException()
        {
        }

        public SignFormException(string message) : base(message)
        {
        }
    }
}
