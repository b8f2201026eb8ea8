/*
 * Serializes any type that wraps a single inner value as just that inner value, and rebuilds the
 * wrapper on reading. For each type, a reflection lookup finds three things: the wrapped type, a
 * value-getter method, and a constructor that takes the wrapped value. CanConvert, ReadJson and
 * WriteJson all share one static per-type cache of those results. A type missing any piece is
 * treated as not convertible.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Infrastructure.Json.Converters;

public sealed class StrongTypeJsonConverter : JsonConverter
{
    /// <summary>
    /// IStrongType&lt;&gt; must declare exactly one method; otherwise Single throws when the class
    /// is first used. Only the name of that method is kept, and it is looked up on each concrete
    /// type.
    /// </summary>
    private static readonly string ValueGetterName
        = typeof(IStrongType<>).GetMethods().Single().Name;

    /// <summary>
    /// Also stores null for types that are not strong types, so repeated CanConvert calls for
    /// ordinary types skip reflection.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, StrongTypeInformation> Types
        = new();

    public override bool CanConvert(Type objectType) => TryGetInformation(objectType) is not null;

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        var information = GetInformation(objectType);
        // The wrapped value is read first and then passed as the constructor's only argument.
        return serializer.Deserialize(reader, information.DeserializationType)
            .IfNotNull(value => information.Constructor.Invoke(new[] { value }));
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        // Writes the getter's result, so the JSON holds only the inner value.
        serializer.Serialize(writer, GetInformation(value!.GetType()).ValueGetter.Invoke(value, Array.Empty<object?>()));
    }

    private static StrongTypeInformation GetInformation(Type objectType)
    {
        return TryGetInformation(objectType)
            ?? throw new InvalidOperationException("type information must be available");
    }

    private static StrongTypeInformation? TryGetInformation(Type objectType)
    {
        return Types.GetOrAdd(objectType, static type =>
        {
            var stronglyWrappedType = type.TryGetStronglyWrappedType();
            if (stronglyWrappedType is null)
                return null;

            // A wrapped value type is read as Nullable, so a JSON null gives null instead of
            // throwing. For example, a wrapper around int is read as int?.
            var deserializationType = stronglyWrappedType.IsValueType
                ? typeof(Nullable<>).MakeGenericType(stronglyWrappedType)
                : stronglyWrappedType;
            // The getter must be public, take no parameters and have the interface method's name.
            var valueGetter = type.GetMethod(ValueGetterName, Type.EmptyTypes);
            if (valueGetter is null)
                return null;

            // The constructor may be non-public but must take exactly one parameter of the wrapped
            // type.
            var constructor = type.GetConstructor(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { stronglyWrappedType }, null);
            if (constructor is null)
                return null;

            return new StrongTypeInformation(deserializationType, valueGetter, constructor);
        });
    }

    private sealed class StrongTypeInformation
    {
        public StrongTypeInformation(Type deserializationType, MethodInfo valueGetter, ConstructorInfo constructor)
        {
            DeserializationType = deserializationType;
            ValueGetter = valueGetter;
            Constructor = constructor;
        }

        public Type DeserializationType { get; }

        public MethodInfo ValueGetter { get; }

        public ConstructorInfo Constructor { get; }
    }
}
