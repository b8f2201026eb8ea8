/*
 * Async counterparts of LINQ operators, for predicates and accumulators that return tasks.
 * Elements are handled one at a time: each predicate or accumulator task is awaited before the
 * next element is read, so no two calls overlap. The overloads that take a
 * Task<IEnumerable<TSource>> await that task and then hand the result to the IEnumerable overload.
 * Because every method is async, argument checks via ThrowIfNull surface through the returned task
 * rather than at the call itself.
 */
using FenriVo.Utility.System;

namespace FenriVo.Utility.Linq;

public static class EnumerableAsyncExtensions
{
    public static async Task<TSource> FirstOrDefaultAsync<TSource>(
        this IEnumerable<TSource> source,
        Func<TSource, Task<bool>> predicate)
    {
        source.ThrowIfNull();
        predicate.ThrowIfNull();

        // Enumeration stops at the first element whose predicate yields true, so later elements
        // are never read or tested.
        foreach (var element in source)
            if (await predicate(element))
                return element;

        // Reached on an empty source or when nothing matched; default is null for reference types
        // and zero for numbers, so it cannot be told apart from a matching default element.
        return default;
    }

    public static async Task<TSource> FirstOrDefaultAsync<TSource>(
        this Task<IEnumerable<TSource>> source,
        Func<TSource, Task<bool>> predicate)
    {
        source.ThrowIfNull();
        predicate.ThrowIfNull();

        // The source task is awaited first; only then does predicate run against its elements.
        return await FirstOrDefaultAsync(await source, predicate);
    }

    public static async Task<IEnumerable<TSource>> TakeWhileAsync<TSource>(
        this IEnumerable<TSource> source,
        Func<TSource, Task<bool>> predicate)
    {
        source.ThrowIfNull();
        predicate.ThrowIfNull();

        // Unlike Enumerable.TakeWhile, the prefix is collected into a list, so the task completes
        // only after the whole prefix has been tested.
        var result = new List<TSource>();
        foreach (var element in source)
        {
            // The first false ends the loop; with [1, 2, 5, 3] and x < 3 the result is [1, 2], and
            // 3 is never tested.
            if (!await predicate(element))
                break;

            result.Add(element);
        }

        return result;
    }

    public static async Task<IEnumerable<TSource>> TakeWhileAsync<TSource>(
        this Task<IEnumerable<TSource>> source,
        Func<TSource, Task<bool>> predicate)
    {
        source.ThrowIfNull();
        predicate.ThrowIfNull();

        return await TakeWhileAsync(await source, predicate);
    }

    public static async Task<TAccumulate> AggregateAsync<TSource, TAccumulate>(
        this IEnumerable<TSource> source,
        TAccumulate seed,
        Func<TAccumulate, TSource, Task<TAccumulate>> func)
    {
        source.ThrowIfNull();
        func.ThrowIfNull();

        // On an empty source the seed comes back unchanged and func is never called.
        var result = seed;
        foreach (var element in source)
            result = await func(result, element);

        return result;
    }

    public static async Task<TAccumulate> AggregateAsync<TSource, TAccumulate>(
        this Task<IEnumerable<TSource>> source,
        TAccumulate seed,
        Func<TAccumulate, TSource, Task<TAccumulate>> func)
    {
        source.ThrowIfNull();
        func.ThrowIfNull();

        return await AggregateAsync(await source, seed, func);
    }

    public static async Task<IEnumerable<TSource>> UnionAsync<TSource>(
        this IEnumerable<TSource> first,
        Task<IEnumerable<TSource>> second)
    {
        first.ThrowIfNull();
        second.ThrowIfNull();

        // Only the task is awaited here; Union itself is deferred, so both sequences are read and
        // deduplicated with the default comparer when the result is enumerated, first's elements
        // before second's.
        var s = await second;

        return first.Union(s);
    }

    public static async Task<IEnumerable<TSource>> UnionAsync<TSource>(
        this Task<IEnumerable<TSource>> first,
        IEnumerable<TSource> second)
    {
        first.ThrowIfNull();
        second.ThrowIfNull();

        return (await first).Union(second);
    }

    public static async Task<IEnumerable<TSource>> UnionAsync<TSource>(
        this Task<IEnumerable<TSource>> first,
        Task<IEnumerable<TSource>> second)
    {
        first.ThrowIfNull();
        second.ThrowIfNull();

        // Awaited in order; if first faults, the exception propagates and second is never awaited.
        var f = await first;
        var s = await second;

        return f.Union(s);
    }
}
