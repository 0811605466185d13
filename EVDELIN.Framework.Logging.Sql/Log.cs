/*
 * Stores log entries as rows of a SQL Server table named Log, creating the table on first use and
 * then reusing one parameterized INSERT. Each level method formats the message when arguments are
 * given and calls Save with the level name and the local time. Save, under a lock, initializes if
 * needed and runs the insert on the command's own connection. On failure, a text report of the
 * entry and the exception goes to FileLogger, then EmailLogger, each only if set.
 */
namespace EVDELIN.Framework.Logging.Sql
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text;

    public class Log : ILog
    {
        /// <summary>
        /// Null until the first Save gets through initialization, and doubles as the initialized
        /// flag; every later call shares this command, its parameters and its single connection.
        /// </summary>
        private SqlCommand sqlCommand;
        private object lockObject = new object();

        public string ConnectionString { get; set; }
        
        public bool IsDebugLogEnabled { get; set; }

        public bool IsErrorLogEnabled { get; set; }

        public bool IsFatalLogEnabled { get; set; }

        public bool IsInfoLogEnabled { get; set; }

        public bool IsWarnLogEnabled { get; set; }

        public EmailLogger EmailLogger { get; set; }

        public FileLogger FileLogger { get; set; }

        /// <summary>
        /// Runs the table script and builds the command only while no command exists. If the script
        /// throws, the command stays null, so the next Save tries both again.
        /// </summary>
        private void InitializeLog()
        {
            if (this.sqlCommand == null)
            {
                InitializeDatabase();
                InitializeCommand();
            }
        }

        private void InitializeDatabase()
        {
            StringBuilder commandText = new StringBuilder();

            // The existence check makes the script harmless to rerun; the table is created only
            // when no user table named Log is found.
            commandText.Append("IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = object_id(N'Log') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)");
            commandText.Append("CREATE TABLE [Log] ");
            commandText.Append("(");
            commandText.Append("\t[Source] VARCHAR(500) NOT NULL, ");
            commandText.Append("\t[Type] VARCHAR(500) NOT NULL, ");
            commandText.Append("\t[Message] TEXT NOT NULL, ");
            commandText.Append("\t[Date] DATETIME NOT NULL, ");
            commandText.Append("\t[IsArchived] BIT NOT NULL CONSTRAINT [DF_Log_IsArchived] DEFAULT ((0))");
            commandText.Append(")");

            SqlCommand command = new SqlCommand();
            command.CommandText = commandText.ToString();
            command.CommandType = CommandType.Text;
            command.Connection = new SqlConnection(ConnectionString);

            // A failure here propagates through InitializeLog to Save's outer handler, which
            // reports it to the fallback loggers.
            try
            {
                command.Connection.Open();
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                command.Connection.Close();
            }
        }

        private void InitializeCommand()
        {
            StringBuilder commandText = new StringBuilder();

            commandText.Append("INSERT INTO Log (");
            commandText.Append("    Source, ");
            commandText.Append("    Type, ");
            commandText.Append("    Message, ");
            commandText.Append("    Date, ");
            commandText.Append("    IsArchived ");
            commandText.Append(") VALUES (");
            commandText.Append("    @Source, ");
            commandText.Append("    @Type, ");
            commandText.Append("    @Message, ");
            commandText.Append("    @Date, ");
            commandText.Append("    @IsArchived ");
            commandText.Append(")");

            this.sqlCommand = new SqlCommand();
            this.sqlCommand.CommandText = commandText.ToString();
            this.sqlCommand.CommandType = CommandType.Text;
            // This connection belongs to the cached command and is opened and closed around each
            // insert in Save.
            this.sqlCommand.Connection = new SqlConnection(ConnectionString);

            // Parameters are declared once with their SQL types; Save only assigns their values.
            this.sqlCommand.Parameters.Add("@Source", SqlDbType.VarChar);
            this.sqlCommand.Parameters.Add("@Type", SqlDbType.VarChar);
            this.sqlCommand.Parameters.Add("@Message", SqlDbType.Text);
            this.sqlCommand.Parameters.Add("@Date", SqlDbType.DateTime);
            this.sqlCommand.Parameters.Add("@IsArchived", SqlDbType.Bit);
        }

        private void Save(string source, string type, string message, DateTime date)
        {
            // Serializes callers, since the shared command's parameter values and connection
            // cannot serve two entries at once.
            lock (this.lockObject)
            {
                // Set once the entry is handed to the fallback loggers, so that it reaches them once.
                bool reported = false;

                // The outer try catches initialization failures; insert failures are handled by
                // the inner catch.
                try
                {
                    InitializeLog();

                    try
                    {
                        this.sqlCommand.Parameters["@Source"].Value = source;
                        this.sqlCommand.Parameters["@Type"].Value = type;
                        this.sqlCommand.Parameters["@Message"].Value = message;
                        this.sqlCommand.Parameters["@Date"].Value = date;
                        this.sqlCommand.Parameters["@IsArchived"].Value = false;

                        this.sqlCommand.Connection.Open();
                        this.sqlCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        // Set before reporting so that if a fallback logger throws, the outer
                        // filter is false and that exception reaches the caller instead of being
                        // reported a second time.
                        reported = true;
                        LogException(ex, source, type, message, date);
                    }
                    finally
                    {
                        this.sqlCommand.Connection.Close();
                    }
                }
                catch (Exception ex) when (!reported)
                {
                    // Reached for initialization failures, or when Close throws after a successful
                    // insert.
                    LogException(ex, source, type, message, date);
                }
            }
        }

        /// <summary>
        /// Builds a plain-text report with the entry's date, type, source and message, a blank
        /// line, then the exception's full text, and hands the same body to each configured
        /// fallback.
        /// </summary>
        private void LogException(Exception saveException, string source, string type, string message, DateTime date)
        {
            var builder = new StringBuilder();

            builder.AppendLine("Could not save log entry.");
            builder.AppendFormat("Date: {0}", date);
            builder.AppendLine();
            builder.AppendFormat("Type: {0}", type);
            builder.AppendLine();
            builder.AppendFormat("Source: {0}", source);
            builder.AppendLine();
            builder.AppendFormat("Message: {0}", message);
            builder.AppendLine();
            builder.AppendLine();
            builder.AppendLine("Exception:");
            builder.AppendLine(saveException.ToString());

            string messageBody = builder.ToString();

            // With neither fallback set, the failed entry is dropped silently; if the file write
            // throws, the email is not attempted.
            if (this.FileLogger != null)
            {
                this.FileLogger.SaveLogFile(messageBody);
            }

            if (this.EmailLogger != null)
            {
                this.EmailLogger.SendMessage(messageBody);
            }
        }

        /// <summary>
        /// The message is stored as given, so braces in it are not treated as format items.
        /// </summary>
        public void Debug(string source, string message)
        {
            Save(source, "Debug", message, DateTime.Now);
        }

        /// <summary>
        /// With non-null arguments the message is a format string: "{0} rows" with args 5 becomes
        /// "5 rows". An invalid format throws FormatException here, before Save, so it reaches the
        /// caller unreported.
        /// </summary>
        public void Debug(string source, string message, params object[] args)
        {
            if (args != null)
            {
                message = string.Format(message, args);
            }

            Save(source, "Debug", message, DateTime.Now);
        }

        /// <summary>
        /// Same as the Debug overload, stored with type "Error".
        /// </summary>
        public void Error(string source, string message)
        {
            Save(source, "Error", message, DateTime.Now);
        }

        public void Error(string source, string message, params object[] args)
        {
            if (args != null)
            {
                message = string.Format(message, args);
            }

            Save(source, "Error", message, DateTime.Now);
        }
                
        public void Fatal(string source, string message)
        {
            Save(source, "Fatal", message, DateTime.Now);
        }

        public void Fatal(string source, string message, params object[] args)
        {
            if (args != null)
            {
                message = string.Format(message, args);
            }

            Save(source, "Fatal", message, DateTime.Now);
        }

        public void Info(string source, string message)
        {
            Save(source, "Info", message, DateTime.Now);
        }

        public void Info(string source, string message, params object[] args)
        {
            if (args != null)
            {
                message = string.Format(message, args);
            }

            Save(source, "Info", message, DateTime.Now);
        }
        
        /// <summary>
        /// Same as the Debug overload, stored with type "Warn".
        /// </summary>
        public void Warn(string source, string message)
        {
            Save(source, "Warn", message, DateTime.Now);
        }

        public void Warn(string source, string message, params object[] args)
        {
            if (args != null)
            {     
                message = string.Format(message, args);
            }

            Save(source, "Warn", message, DateTime.Now);
        }
    }
}
