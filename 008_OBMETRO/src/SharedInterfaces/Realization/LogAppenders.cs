/*
 * Defines log4net types: an ADO.NET parameter that writes LogAdapter.ContextID into the command
 * whatever the event, and three RollingFileAppender subclasses, two of which add only a string
 * property that log4net can fill from configuration.
 */
using System.Collections.Concurrent;
using System.Data;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Layout.Pattern;
using log4net.Repository.Hierarchy;
using Microsoft.Win32;
using OBMETRO.SharedInterfaces.Specification;

namespace SharedInterfaces.Realization
{
    public class ContextIDParameter : AdoNetAppenderParameter
    {
        public override void FormatValue(IDbCommand command, LoggingEvent loggingEvent)
        {
            ((IDbDataParameter)command.Parameters[ParameterName]).Value = LogAdapter.ContextID;
        }
    }

    public class MtPackageRFA : RollingFileAppender
    {
        public string MaxLogFiles { get; set; }
    }

    public class LogFileAppender : RollingFileAppender { }

    public class PerformanceAppender : RollingFileAppender
    {
        public string enablePerformanceLogging { get; set; }
    }
}
