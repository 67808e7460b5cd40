/*
 * Each Get call makes a small Logger bound to a type and the one shared writer, and each of its
 * level methods passes the entry straight to that writer. The writer builds one line of text and
 * sends it to Trace; an exception is logged as its full text. Only the Debug methods carry
 * metadata, while Info and Error pass none.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace EvroRa.Logging
{
    /// <summary>
    /// Hands out loggers named after the class that logs. Every entry goes to the trace (the
    /// device log) as "[Level] Class: message", with its metadata after it.
    /// </summary>
    public static class LogFactory
    {
        /// <summary>
        /// One writer serves every logger, and loggers hold nothing else, so a new logger on each
        /// call costs little.
        /// </summary>
        private static readonly ILogWriter _writer = new TraceLogWriter();

        /// <summary>
        /// A logger for the object's class; call as LogFactory.Get(this).
        /// </summary>
        public static ILogger Get(object source)
        {
            // Uses the runtime type, so a subclass logs under its own name; a null source throws
            // here.
            return Get(source.GetType());
        }

        public static ILogger Get(Type type)
        {
            return new Logger(type, _writer);
        }

        private class Logger : ILogger
        {
            private readonly Type _type;
            private readonly ILogWriter _writer;

            public Logger(Type type, ILogWriter writer)
            {
                _type = type;
                _writer = writer;
            }

            public void Debug(string message, Dictionary<string, string> metaData = null) => _writer.Write(_type, LogLevel.Debug, message, metaData);

            public void Debug(Exception exc, Dictionary<string, string> metaData = null) => _writer.Write(_type, LogLevel.Debug, exc, metaData);

            public void Info(string message) => _writer.Write(_type, LogLevel.Info, message);

            public void Info(Exception exc) => _writer.Write(_type, LogLevel.Info, exc);

            public void Error(string message) => _writer.Write(_type, LogLevel.Error, message);

            public void Error(Exception exc) => _writer.Write(_type, LogLevel.Error, exc);
        }

        private class TraceLogWriter : ILogWriter
        {
            public void Write(Type type, LogLevel level, string message, Dictionary<string, string> properties = null)
            {
                // Null or empty metadata adds nothing; for example, {ClaimId=7} gives "[Debug]
                // ImageResizer: Attachment is not an image; sent as it is. (ClaimId=7)".
                var details = properties == null || properties.Count == 0
                    ? string.Empty
                    : " (" + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}")) + ")";
                Trace.WriteLine($"[{level}] {type.Name}: {message}{details}");
            }

            public void Write(Type type, LogLevel level, Exception exc, Dictionary<string, string> properties = null)
            {
                // The exception's ToString text carries its type, message and stack trace.
                Write(type, level, exc.ToString(), properties);
            }
        }
    }
}
