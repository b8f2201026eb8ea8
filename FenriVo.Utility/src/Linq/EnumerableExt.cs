/*
 * Lazily yields the half-open integer range [lower, upper), optionally in steps; when lower >=
 * upper the result is empty.
 */
using FenriVo.Utility.Contracts;

namespace FenriVo.Utility.Linq;

public static class EnumerableExt
{
    public static IEnumerable<int> Interval(int lower, int upper)
    {
        for (var i = lower; i < upper; ++i)
        {
            yield return i;
        }
    }

    public static IEnumerable<uint> Interval(uint lower, uint upper)
    {
        for (var i = lower; i < upper; ++i)
        {
            yield return i;
        }
    }

    public static IEnumerable<int> Interval(int lower, int upper, uint step)
    {
        // A zero step would never advance i. Because this is an iterator method, the check runs at
        // the first MoveNext, not at the call.
        Contract.Requires<ArgumentOutOfRangeException>(step != 0);

        // Interval(0, 10, 3) yields 0, 3, 6, 9; upper itself is never included.
        for (var i = lower; i < upper; i += (int)step)
        {
            yield return i;
        }
    }

    public static IEnumerable<uint> Interval(uint lower, uint upper, uint step)
    {
        Contract.Requires<ArgumentOutOfRangeException>(step != 0);

        for (var i = lower; i < upper; i += step)
        {
            yield return i;
        }
    }
}
