/*
 * Blocks a second copy of the app by recording the current process ID in a shared pid file.
 * EnsureSingleInstance reads any recorded ID, looks that process up through FindProcessName, and
 * rewrites the file with its own ID.
 */
using System.Diagnostics;
using FenriVo.SmartClient.Shared;

namespace FenriVo.SmartClientMac.Helpers;

using System;
using System.IO;

/// <summary>
/// For Mac OS X, applications can be started multiple times, and then will each show up as dock icons.
/// </summary>
public static class SingleInstanceGuard
{
    public static void EnsureSingleInstance()
    {
        var currentProcessId = Environment.ProcessId;
        var currentProcessName = Process.GetCurrentProcess().MainModule!.ModuleName;

        var lockFilePath = Path.Combine("/Users/Shared/.smartclient", "pid");

        var lockFile = new FileInfo(lockFilePath);

        if (lockFile.Exists)
        {
            using (var reader = new StreamReader(lockFile.OpenRead()))
            {
                var pid = int.Parse(reader.ReadLine()!);

                // Startup fails only when the recorded ID belongs to another live process with the
                // same main module name. A stale ID, or one reused by a different program, is
                // replaced.
                if (pid != currentProcessId && FindProcessName(pid) == currentProcessName)
                {
                    throw new InvalidOperationException(Resources.StartupFailed.SingleInstanceMessage);
                }
            }

            lockFile.Delete();
        }

        using var writer = new StreamWriter(lockFile.Create());
        writer.WriteLine(currentProcessId);
    }

    /// <summary>
    /// Returns null when the process no longer exists or its main module can't be read; the caller
    /// treats that as no running instance.
    /// </summary>
    private static string? FindProcessName(int pid)
    {
        try
        {
            return Process.GetProcessById(pid).MainModule?.ModuleName;
        }
        catch (Exception ex) when (ex is ArgumentException or InvalidOperationException or System.ComponentModel.Win32Exception)
        {
            return null;
        }
    }
}
