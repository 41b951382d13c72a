/*
 * Holds a read-only error message taken from a string or, null-safely, from an exception.
 */
using System;
namespace FireForgert.Responses
{
    public class Error
    {
        public Error(string message){
            this.Message = message;
        }

        public Error(Exception exception){
            this.Message = exception?.Message;
        }


        public virtual string Message { get; private set; }
    }
}
