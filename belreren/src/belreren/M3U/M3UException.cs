/*
 * Exception subclass offering only parameterless and message-only constructors.
 */
using System;

namespace belreren.M3U
{
    public class M3UException : Exception
    {
        public M3UException()
        {
        }

        public M3UException(string message) : base(message)
        {
        }
    }
}
