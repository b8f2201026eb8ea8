/*
 * Base class that wraps a Uri and treats two instances as equal when their string forms match,
 * ignoring case. Its constructor is protected, so only derived types can create instances.
 */
using System;

namespace FenriVo.Ipp.Logic
{
    public class StrongUri : IEquatable<StrongUri>
    {
        protected StrongUri(Uri value)
        {
            Value = value;
        }

        public Uri Value { get; }

        public bool Equals(StrongUri other)
        {
            if (other == null) return false;
            if (this == other) return true;

            return string.Equals(Value.ToString(), other.Value.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj) => Equals(obj as StrongUri);

        public override int GetHashCode()
        {
            // Hashes the same case-insensitive string that Equals compares, so equal instances
            // always get the same hash code.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Value.ToString());
        }
    }
}
