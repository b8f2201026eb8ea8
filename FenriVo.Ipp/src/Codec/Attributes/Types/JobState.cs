/*
 * Wraps job-state codes 3 to 9 in a typed integer with named instances and a private name table,
 * in the same pattern as the finishing codes: the table is declared after the instances it keys
 * on, and ToString falls back to hex.
 */
using System.Collections.Generic;

namespace FenriVo.Ipp.Codec.Attributes.Types
{
    public sealed class JobState : StrongEquatableType<int>
    {
        public JobState(int value) : base(value) { }

        public static readonly JobState Pending = new JobState(3);
        public static readonly JobState PendingHeld = new JobState(4);
        public static readonly JobState Processing = new JobState(5);
        public static readonly JobState ProcessingStopped = new JobState(6);
        public static readonly JobState Canceled = new JobState(7);
        public static readonly JobState Aborted = new JobState(8);
        public static readonly JobState Completed = new JobState(9);

        private static readonly IReadOnlyDictionary<JobState, string> SymbolicValues = new Dictionary<JobState, string>
        {
            { Pending, "pending" },
            { PendingHeld, "pending-held" },
            { Processing, "processing" },
            { ProcessingStopped, "processing-stopped" },
            { Canceled, "canceled" },
            { Aborted, "aborted" },
            { Completed, "completed" }
        };

        /// <summary>
        /// An unlisted code such as 10 prints as "0x000A", while Completed prints "completed".
        /// </summary>
        public override string ToString()
            => SymbolicValues.TryGetValue(this, out var value)
                ? value
                : $"0x{Value:X4}";
    }
}
