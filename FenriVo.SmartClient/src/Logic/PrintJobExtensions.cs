/*
 * Runs a function against a print job's printer and disposes the printer afterwards, even if the
 * function throws, returning the function's result.
 */
using FenriVo.SmartClient.Logic.Abstraction;
using System;

namespace FenriVo.SmartClient.Logic
{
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
}
