using System;
using log4net;
using log4net.Config;

namespace FortressDesktop.Utils
{
    /// <summary>
    /// log4net logger named after the class that owns it. log4net is configured once, from the
    /// log4net section of the application's configuration file.
    /// </summary>
    public class Logger : ILogger
    {
        private readonly ILog log;

        static Logger()
        {
            XmlConfigurator.Configure();
        }

        public Logger(Type type)
        {
            log = LogManager.GetLogger(type);
        }

        public void LogInfoMessage(string message)
        {
            log.Info(message);
        }

        public void LogWarningMessage(string message)
        {
            log.Warn(message);
        }

        public void LogError(string message)
        {
            log.Error(message);
        }

        public void LogException(Exception ex)
        {
            log.Error(ex.Message, ex);
        }
    }
}
