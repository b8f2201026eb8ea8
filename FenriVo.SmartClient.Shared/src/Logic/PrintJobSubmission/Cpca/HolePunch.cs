using FenriVo.Utility;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca;

/// <summary>
/// Represents the configuration for punching holes in printed documents.
/// Defines the number and position of holes to be punched in the printed output.
/// </summary>
#nullable disable
public class HolePunch
{
    /// <summary>
    /// Represents no hole punching operation.
    /// </summary>
    public static readonly HolePunch None = null;

    /// <summary>
    /// Creates a new instance of the <see cref="HolePunch"/> class with the specified type and position.
    /// </summary>
    /// <param name="type">The type of hole punch.</param>
    /// <param name="position">The position of the holes.</param>
    public HolePunch(HoleType type, HolePosition position)
    {
        // The values are stored unchecked; whether the position suits the stapling is not tested
        // here.
        Type = type;
        Position = position;
    }

    /// <summary>
    /// Gets the number of holes to be punched in the printed document.
    /// Determines how many holes will be created during the punching process.
    /// </summary>
    public HoleType Type { get; }

    /// <summary>
    /// Gets the side of the printed page where the holes will be punched.
    /// The position must be compatible with the Stapling configuration.
    /// </summary>
    public HolePosition Position { get; }
}
