/*
 * Routes the application's log calls to one NLog file under the application data folder, building
 * that configuration the first time the logger is used.
 */
using NLog;
using NLog.Common;
using LogLevel = NLog.LogLevel;

namespace BT910.Services;

public static class LogService
{
    private static ILogger _logger;

    /// <summary>
    /// Creates the logger lazily on first access, so the Trace, Info, Warn, Error and Fatal calls
    /// need no setup call first.
    /// </summary>
    public static ILogger logger
    {
        get
        {
            // If _logger is null, initialize it
            if (_logger == null)
            {
                CreateLogger();
            }
            return _logger;
        }
    }

    /// <summary>
    /// Replaces NLog's global configuration with a single file rule that takes every level from
    /// Trace to Fatal.
    /// </summary>
    public static void CreateLogger()
    {
        string filename = $"{LandarenTesterConstants.APPLICATION_DATA_PATH}/Log/{LandarenTesterConstants.APPLICATION_NAME.ToLower()}.log";

        var config = new NLog.Config.LoggingConfiguration();

        var logfile = new NLog.Targets.FileTarget
        {
            FileName = filename,
            Layout = "${date:format=yyyy-MM-dd HH\\:mm\\:ss} [${uppercase:${level}}] ${message}"
        };

        config.AddRule(LogLevel.Trace, LogLevel.Fatal, logfile);

        LogManager.Configuration = config;

        _logger =  LogManager.GetCurrentClassLogger();
    }


    public static void Trace(string msg)
    {
        logger.Trace(msg);
    }

    /// <summary>
    /// Has no body, so Debug messages are discarded.
    /// </summary>
    public static void Debug(string msg)
    {
    }

    public static void Info(string msg)
    {
        logger.Info(msg);
    }

    public static void Warn(string msg)
    {
        logger.Warn(msg);
    }

    public static void Error(string msg)
    {
        logger.Error(msg);
    }

    public static void Fatal(string msg)
    {
        logger.Fatal(msg);
    }




}
