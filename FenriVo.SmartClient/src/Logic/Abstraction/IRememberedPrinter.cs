/*
 * A selected printer that also carries a RememberedUntil time.
 */
using System;

namespace FenriVo.SmartClient.Logic.Abstraction
{
    public interface IRememberedPrinter : ISelectedPrinter
    {
        DateTime RememberedUntil { get; }
    }
}
