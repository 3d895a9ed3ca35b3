/*
 * Reads and writes device interface descriptors polymorphically. Read buffers the JSON object,
 * reads its integer Discriminator and deserializes the raw object as the matching concrete model.
 * Write serializes by runtime type.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Конвертер для дескрипторов интерфейсов.
/// </summary>
public sealed class DeviceInterfaceConverter : JsonConverter<BaseInterfaceStoreModel>
{
    public override BaseInterfaceStoreModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        using var jsonDoc = JsonDocument.ParseValue(ref reader);

        if (!jsonDoc.RootElement.TryGetProperty("Discriminator", out var discriminator))
        {
            throw new JsonException();
        }

        // Only the literal value 1 is recognised, mapping to the RS-485 interface model. Every
        // other value throws, so a new interface kind needs its own case here.
        var type = discriminator.GetInt32() switch
        {
            1 => typeof(Rs485InterfaceStoreModel),
            _ => throw new JsonException()
        };

        return (BaseInterfaceStoreModel)JsonSerializer.Deserialize(jsonDoc.RootElement.GetRawText(), type, options)!;
    }

    /// <summary>
    /// Serializing as object uses the runtime type and keeps the derived interface fields.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, BaseInterfaceStoreModel value, JsonSerializerOptions options)
        => JsonSerializer.Serialize<object>(writer, value, options);
}
