/*
 * Contract for recording a message together with an optional exception.
 */
using System;

namespace COSystemLib.Log
{
    public interface ILogger
    {
        void LogException(string message, Exception ex);
    }
}
