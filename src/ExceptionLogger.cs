/*
 * Collects runtime errors from two sources: Register hooks the AppDomain unhandled-exception event
 * and Unity's log callback, and Unregister removes both. Unity messages of type Exception or
 * Assert, and unhandled exception objects, are formatted into LastUnityException or
 * LastUnhandledException, replacing the previous text. They are then passed to the ExceptionLogged
 * delegate if one is set. Calling Register twice subscribes each handler twice, so every error is
 * then reported twice.
 */
using System;
using UnityEngine;

public static class ExceptionLogger
{
    public delegate void ExceptionLoggedDelegate(string message, string stackTrace, bool isErrorInsideUnity, bool isRuntimeTerminating);

    /// <summary>
    /// This is a public field, so any caller can assign or combine handlers; while it is null, only
    /// the Last* strings are updated.
    /// </summary>
    public static ExceptionLoggedDelegate ExceptionLogged;

    public static string LastUnityException
    {
        get; set;
    }

    public static string LastUnhandledException
    {
        get; set;
    }

    public static void Register()
    {
        AppDomain.CurrentDomain.UnhandledException += UnresolvedExceptionHandler;
        Application.logMessageReceived += UnityLogHandler;
    }

    public static void Unregister()
    {
        Application.logMessageReceived -= UnityLogHandler;
        AppDomain.CurrentDomain.UnhandledException -= UnresolvedExceptionHandler;
    }

    private static void UnityLogHandler(string logString, string stackTrace, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Assert)
        {
            if (String.IsNullOrEmpty(stackTrace))
            {
                // Unity gave no trace, so the handler's own current stack, with file info, is
                // recorded instead.
                stackTrace = new System.Diagnostics.StackTrace(true).ToString();
            }
            LogUnityException(logString, stackTrace, type == LogType.Assert);
        }
    }

    private static void UnresolvedExceptionHandler(object sender, UnhandledExceptionEventArgs args)
    {
        // Exception objects that are not System.Exception are ignored.
        if (args == null || args.ExceptionObject == null || !(args.ExceptionObject is System.Exception)) return;
        LogUnhandledException((System.Exception)args.ExceptionObject, args.IsTerminating);
    }

    private static void LogUnityException(string msg, string stackTrace, bool isErrorInsideUnity)
    {
        LastUnityException = string.Format("Unity exception logged: {0} (inside Unity: {1}), stack trace: {2}", msg, isErrorInsideUnity, stackTrace);

        if (ExceptionLogged != null)
            ExceptionLogged(msg, stackTrace, isErrorInsideUnity, false);
    }

    private static void LogUnhandledException(Exception e, bool isRuntimeTerminating)
    {
        LastUnhandledException = string.Format("Unhandled exception logged: {0} (source: {1}, runtime terminating: {2}), stack trace: {3}", e.Message, e.Source, isRuntimeTerminating, e.StackTrace);

        if (ExceptionLogged != null)
            ExceptionLogged(e.Message, e.StackTrace, false, isRuntimeTerminating);
    }
}
