using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.SmartClient.Logic.Abstraction;

namespace FenriVo.SmartClient.Logic.Implementation;

/// <summary>
/// Defines a type for the result of the selection of a down-level printer.
/// </summary>
public class SelectedPrinter : ISelectedPrinter
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SelectedPrinter"/> class.
    /// </summary>
    /// <param name="printer">The printer.</param>
    public SelectedPrinter(IIppPrinter printer)
    {
        // Printer may be null; the submission handler treats a null printer as a request to use
        // secure print.
        this.Printer = printer;
    }

    /// <inheritdoc/>
    public IIppPrinter Printer { get; }
}
