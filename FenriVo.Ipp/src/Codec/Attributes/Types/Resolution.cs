/*
 * Holds an immutable horizontal and vertical resolution with a unit. The constructor rejects a
 * zero or negative value in either direction with ArgumentException. ToString prints, for example,
 * 300x600dpi, and uses dpcm for any unit other than DotsPerInch.
 */
using System;

namespace FenriVo.Ipp.Codec.Attributes.Types
{
    public enum ResolutionUnit
    {
        DotsPerInch = 3,
        DotsPerCentimeter = 4
    }

    public sealed class Resolution
    {
        public Resolution(int resolutionX, int resolutionY, ResolutionUnit unit)
        {
            if (resolutionX <= 0 || resolutionY <= 0) throw new ArgumentException("resolution must be positive");

            ResolutionX = resolutionX;
            ResolutionY = resolutionY;
            Unit = unit;
        }

        public int ResolutionX { get; }

        public int ResolutionY { get; }

        public ResolutionUnit Unit { get; }

        public override string ToString() => $"{ResolutionX}x{ResolutionY}" + (Unit == ResolutionUnit.DotsPerInch ? "dpi" : "dpcm");
    }
}
