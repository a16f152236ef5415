using System;

namespace FortressDesktop.Utils
{
    /// <summary>
    /// Log lines of one class.
    /// </summary>
    public interface ILogger
    {
        void LogInfoMessage(string message);
        void LogWarningMessage(string message);
        void LogError(string message);
        void LogException(Exception ex);
    }
}
