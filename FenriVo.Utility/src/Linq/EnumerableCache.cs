/*
 * Wraps a sequence so that its source is read at most once, lazily, no matter how many times it is
 * enumerated. Every enumerator reads from the shared cache list and pulls the next element from
 * the single shared SourceEnumerator only when it moves past the cached end. A later enumeration
 * replays cached items and then continues from where the source was left.
 */
using FenriVo.Utility.System;

namespace FenriVo.Utility.Linq;

public sealed class EnumerableCache<T> : IEnumerable<T>
{
    private readonly SourceEnumerator source;
    private readonly List<T> cache = new();

    public EnumerableCache(IEnumerable<T> source)
    {
        source.ThrowIfNull();

        // GetEnumerator is called once here, but MoveNext is not called until some enumerator
        // needs an element beyond the cache.
        this.source = new SourceEnumerator(source.GetEnumerator());
    }

    public IEnumerator<T> GetEnumerator() => new Enumerator(this);

    global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator() => this.GetEnumerator();

    private sealed class SourceEnumerator
    {
        private IEnumerator<T>? source;

        public SourceEnumerator(IEnumerator<T> source)
        {
            source.ThrowIfNull();

            this.source = source;
        }

        public (bool valid, T current) GetNext()
        {
            // Once MoveNext reports the end, the enumerator is dropped, so later calls return
            // false without touching it again.
            if (source == null || !source.MoveNext())
            {
                source = null;
                return (false, default!);
            }

            return (true, source.Current);
        }
    }

    private sealed class Enumerator : IEnumerator<T>
    {
        private EnumerableCache<T>? parent;
        /// <summary>
        /// -1 means MoveNext has not yet been called; Current is valid only while index is inside
        /// the cache.
        /// </summary>
        private int index = -1;

        public Enumerator(EnumerableCache<T>? parent)
        {
            this.parent = parent;
        }

        public T Current => parent!.cache[index];

        object global::System.Collections.IEnumerator.Current => Current!;

        public void Dispose()
        {
            this.parent = null;
        }

        public bool MoveNext()
        {
            // Trace: with 2 cached items and index 1, index becomes 2, which is not below Count,
            // so one element is pulled from the source and appended as cache[2]. If the source is
            // exhausted, index stays equal to Count, and the next call returns false at the
            // equality check.
            if (index > parent!.cache.Count)
                throw new InvalidOperationException("invalid state of EnumerableCache");

            if (index == parent.cache.Count)
                return false;

            ++index;
            if (index < parent.cache.Count)
                return true;

            var next = parent.source.GetNext();
            if (!next.valid)
                return false;

            parent.cache.Add(next.current);
            return true;
        }

        /// <summary>
        /// To replay from the start, call GetEnumerator again; the cache makes that cheap.
        /// </summary>
        public void Reset()
        {
            throw new NotSupportedException();
        }
    }
}
