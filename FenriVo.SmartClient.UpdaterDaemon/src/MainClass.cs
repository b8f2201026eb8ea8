/*
 * Starts a MessageReceiver and waits until its listening ends. Process exit cancels the single
 * token that is handed both to the receiver and to the object built for it from
 * Constants.LogSource.
 */
using FenriVo.SmartClient.InterProcessCommunication.Logging;
using Constants = FenriVo.SmartClient.InterProcessCommunication.UpdaterDaemon.Constants;
// ReSharper disable AccessToDisposedClosure

namespace FenriVo.SmartClient.UpdaterDaemon;

public static class MainClass
{
    public static async Task Main(string[] args)
    {
        using CancellationTokenSource cancellation = new CancellationTokenSource();
        
        AppDomain.CurrentDomain.ProcessExit += (_, _) =>
        {
            cancellation.Cancel();
        };
        
        MessageReceiver receiver = new(new(Constants.LogSource, cancellation.Token), cancellation.Token);

        await receiver.ListenAsync();
    }
}
