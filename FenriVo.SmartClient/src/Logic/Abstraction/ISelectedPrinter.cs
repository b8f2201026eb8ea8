/*
 * Wraps one chosen IIppPrinter; IRememberedPrinter extends it.
 */
using FenriVo.SmartClient.Data.Configuration.Abstraction;

namespace FenriVo.SmartClient.Logic.Abstraction
{
    public interface ISelectedPrinter
    {
        IIppPrinter Printer { get; }
    }
}
