/*
 * Wraps a non-blank string as a value object whose equality and hash code follow that exact
 * string, compared ordinally and case-sensitively.
 */
using System;

namespace FenriVo.SmartClientMac.Data.Remote
{
    public sealed class IsoLanguageTag : IEquatable<IsoLanguageTag>
    {
        public IsoLanguageTag(string value)
        {
            // Rejecting null, empty and whitespace-only input means Value is never null, so
            // GetHashCode cannot throw.
            if (string.IsNullOrWhiteSpace(value))
                throw new ArgumentException($"invalid value: {value}");

            this.Value = value;
        }

        public string Value { get; }

        public override bool Equals(Object obj) => this.Equals(obj as IsoLanguageTag);

        /// <summary>
        /// A null other gives false, because Value is never null.
        /// </summary>
        public bool Equals(IsoLanguageTag other) => this.Value == other?.Value;

        public override int GetHashCode() => this.Value.GetHashCode();
    }
}
