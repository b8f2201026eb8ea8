/*
 * Runs a function against a print job's printer and disposes that printer once the function
 * returns or throws.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

using System;

public static class PrintJobExtensions
{
    public static TResult UsingPrinter<TResult>(this IPrintJob printJob, Func<IPrinter, TResult> function)
    {
        using (var printer = printJob.GetPrinter())
        {
            return function(printer);
        }
    }
}
