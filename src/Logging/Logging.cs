/*
 * Declares logging contracts. ILogWriter writes a message or an exception at a LogLevel for a
 * given type, with optional string properties. ILogger offers Debug, Info and Error calls for
 * messages and exceptions, and only Debug accepts optional metadata.
 */
using System;
namespace EvroRa.Logging
{
    using System.Collections.Generic;

    internal interface ILogWriter
    {
        void Write(Type type, LogLevel level, string message, Dictionary<string, string> properties = null);

        void Write(Type type, LogLevel level, Exception exc, Dictionary<string, string> properties = null);
    }

    public interface ILogger
    {
        void Debug(string message, Dictionary<string, string> metaData = null);

        void Debug(Exception exc, Dictionary<string, string> metaData = null);

        void Info(string message);

        void Info(Exception exc);

        void Error(string message);

        void Error(Exception exc);
    }

    public enum LogLevel
    {
        Info,
        Debug,
        Error
    }
}
