using System;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.SmartClient.Logic.Abstraction;

namespace FenriVo.SmartClient.Logic.Implementation;

/// <summary>
/// Defines a type that defines the result of the selection of a down-level printer, that should
/// be remembered for a certain period of time.
/// </summary>
/// <seealso cref="ISelectedPrinter" />
public sealed class RememberedPrinter : SelectedPrinter, IRememberedPrinter
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RememberedPrinter"/> class.
    /// </summary>
    /// <param name="printer">The printer.</param>
    /// <param name="rememberedUntil">
    /// The date and time until which the selection should be remembered.
    /// </param>
    public RememberedPrinter(IIppPrinter printer, DateTime rememberedUntil)
        : base(printer)
    {
        // Stored as given; this type does not compare it with the current time, so expiry is left
        // to whoever reads it.
        this.RememberedUntil = rememberedUntil;
    }

    /// <inheritdoc/>
    public DateTime RememberedUntil { get; }
}
