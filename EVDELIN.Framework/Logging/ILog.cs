namespace EVDELIN.Framework.Logging
{
    /// <summary>
    /// Logging contract that the static Log facade resolves from the Spring context as "ILog".
    /// </summary>
    public interface ILog
    {

        /// <summary>
        /// Writes debug information to the log.
        /// </summary>
        /// <param name="source">A string that describes the source of the event</param>
        /// <param name="message">A message to be written to the event log.</param>
        void Debug(string source, string message);

        /// <summary>
        /// Writes debug information to the log.
        /// </summary>
        /// <param name="source">A string that describes the source of the event</param>
        /// <param name="message">A string containing multiple tokens to be written to the event log.</param>
        /// <param name="args">A variable number of arguments.</param>
        void Debug(string source, string message, params object[] args);

        /// <summary>
        /// Writes error information to the log.
        /// </summary>
        /// <param name="source">A string that describes the source of the event</param>
        /// <param name="message">A message to be written to the event log.</param>
        void Error(string source, string message);

        /// <summary>
        /// Writes error information to the log.
        /// </summary>
        /// <param name="source">A string that describes the source of the event</param>
        /// <param name="message">A string containing multiple tokens to be written to the event log.</param>
        /// <param name="args">A variable number of arguments.</param>
        void Error(string source, string message, params object[] args);

        /// <summary>
        /// Writes fatal information to the log.
        /// </summary>
        /// <param name="source">A string that describes the source of the event</param>
        /// <param name="message">A message to be written to the event log.</param>
        void Fatal(string source, string message);

        /// <summary>
        /// Writes fatal information to the log.
        /// </summary>
        /// <param name="source">A string that describes the source of the event</param>
        /// <param name="message">A string containing multiple tokens to be written to the event log.</param>
        /// <param name="args">A variable number of arguments.</param>
        void Fatal(string source, string message, params object[] args);

        /// <summary>
        /// Writes informational message the log.
        /// </summary>
        /// <param name="source">A string that describes the source of the event</param>
        /// <param name="message">A message to be written to the event log.</param>
        void Info(string source, string message);

        /// <summary>
        /// Writes informational message the log.
        /// </summary>
        /// <param name="source">A string that describes the source of the event</param>
        /// <param name="message">A string containing multiple tokens to be written to the event log.</param>
        /// <param name="args">A variable number of arguments.</param>
        void Info(string source, string message, params object[] args);

        /// <summary>
        /// Writes warning information to the log.
        /// </summary>
        /// <param name="source">A string that describes the source of the event</param>
        /// <param name="message">A message to be written to the event log.</param>
        void Warn(string source, string message);

        /// <summary>
        /// Writes warning information to the log.
        /// </summary>
        /// <param name="source">A string that describes the source of the event</param>
        /// <param name="message">A string containing multiple tokens to be written to the event log.</param>
        /// <param name="args">A variable number of arguments.</param>
        void Warn(string source, string message, params object[] args);
    }
}
