using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Конвертер в JSON, который читает System.Object как примитивные типы,
/// а для остальных значений возвращает JsonElement.
/// </summary>
public sealed class ObjectToInferredTypesConverter : JsonConverter<object>
{
    /// <summary>
    /// Чтение из JSON-формата.
    /// </summary>
    public override object? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) => reader.TokenType switch
    {
        JsonTokenType.True => true,
        JsonTokenType.False => false,
        JsonTokenType.Number when TryReadInt64(reader, out var value) => value,
        JsonTokenType.Number => (object)reader.GetSingle(),
        JsonTokenType.String when TryReadDateTime(reader, out var dateTime) => dateTime,
        JsonTokenType.String => reader.GetString(),
        _ => JsonDocument.ParseValue(ref reader).RootElement.Clone()
    };

    /// <summary>
    /// Запись в JSON-формат.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, object objectToWrite, JsonSerializerOptions options)
    {
        // The runtime type is passed explicitly, so serialization of an object does not select
        // this converter again.
        JsonSerializer.Serialize(writer, objectToWrite, objectToWrite.GetType(), options);
    }

    /// <summary>
    /// Чтение даты/времени из JSON.
    /// </summary>
    private static bool TryReadDateTime(Utf8JsonReader reader, out DateTime dateTime)
    {
        dateTime = default;
        try
        {
            if (!reader.TryGetDateTime(out var result))
            {
                return false;
            }
            dateTime = result;
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Чтение целого 64 бит числа из JSON.
    /// </summary>
    private static bool TryReadInt64(Utf8JsonReader reader, out long value)
    {
        value = 0;
        try
        {
            if (!reader.TryGetInt64(out var result))
            {
                return false;
            }
            value = result;
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
