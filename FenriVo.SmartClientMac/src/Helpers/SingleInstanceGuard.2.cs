/*
 * Allows only one running copy by keeping the process ID in a shared file. If the file names
 * another live process with the same module name, startup fails with the localized single-instance
 * message. Otherwise the file is replaced with the current process ID.
 */
using System;
using System.Diagnostics;
using System.IO;
using FenriVo.SmartClient.Shared;

namespace FenriVo.SmartClientMac.Helpers;

public static class SingleInstanceGuard
{
    public static void EnsureSingleInstance()
    {
        int pid = Process.GetCurrentProcess().Id;
        string processName = Process.GetCurrentProcess().MainModule?.ModuleName ?? string.Empty;

        FileInfo file = new FileInfo(Path.Combine(Path.Combine("/Users/Shared", ".smartclient"), "pid"));
        if (file.Exists)
        {
            using (StreamReader readerAppPid = new StreamReader(file.OpenRead()))
            {
                // Only the first line is read. An empty file or non-numeric text makes this throw
                // before the single-instance check is reached.
                int apppid = int.Parse(readerAppPid.ReadLine()!);
                // A stored ID whose process has exited, or now belongs to another program, is
                // treated as stale and overwritten.
                if (apppid != pid && FindProcessName(apppid) == processName)
                {
                    throw new InvalidOperationException(Resources.StartupFailed.SingleInstanceMessage);
                }
            }
            file.Delete();
        }

        using StreamWriter writerPid = new StreamWriter(file.Create());
        writerPid.WriteLine(pid);
    }

    /// <summary>
    /// Returns null when the process no longer exists or its main module cannot be read; null never
    /// equals the current module name.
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
