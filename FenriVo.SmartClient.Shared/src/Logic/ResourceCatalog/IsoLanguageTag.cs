/*
 * Language tag compared by its exact, case-sensitive string value, so "en" and "EN" differ. The
 * constructor rejects null, empty or whitespace values, so Value is never null and Equals(null)
 * returns false. Hash codes follow the same value.
 */
using System;
using Newtonsoft.Json;

namespace FenriVo.SmartClient.Shared.Logic.ResourceCatalog;

public sealed class IsoLanguageTag : IEquatable<IsoLanguageTag>
{
    public IsoLanguageTag(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            throw new ArgumentException($"invalid value: {value}");
        }

        Value = value;
    }

    public string Value
    {
        get;
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as IsoLanguageTag);
    }

    public bool Equals(IsoLanguageTag other)
    {
        return Value == other?.Value;
    }

    public override int GetHashCode()
    {
        return Value.GetHashCode();
    }
}
