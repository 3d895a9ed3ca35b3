/*
 * Reads and writes device difference store models polymorphically. Read requires a JSON object,
 * parses the whole object into a JsonDocument and reads its integer Discriminator. It picks the
 * container-changes or linker model type from that number and deserializes the raw object text as
 * the chosen type. Write serializes by runtime type, so each derived model writes its own
 * properties.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceDifferences;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Конвертер изменений устройств.
/// </summary>
public sealed class DeviceDifferencesConverter : JsonConverter<BaseDeviceDifferencesStoreModel>
{
    public override BaseDeviceDifferencesStoreModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // A token other than an object start fails at once, before anything is consumed.
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        using var jsonDoc = JsonDocument.ParseValue(ref reader);

        if (!jsonDoc.RootElement.TryGetProperty("Discriminator", out var discriminator))
        {
            throw new JsonException();
        }

        // Container maps to ContainerChangesStoreModel and Linker to LinkerStoreModel. Any other
        // number throws a JsonException with no message, unlike the connector and dock zone
        // converters.
        var type = discriminator.GetInt32() switch
        {
            (int)DeviceDifferencesDiscriminator.Container => typeof(ContainerChangesStoreModel),
            (int)DeviceDifferencesDiscriminator.Linker => typeof(LinkerStoreModel),
            _ => throw new JsonException()
        };

        // The raw text is deserialized again with the same options; the concrete target type keeps
        // this converter out of that call.
        return (BaseDeviceDifferencesStoreModel)JsonSerializer.Deserialize(jsonDoc.RootElement.GetRawText(), type, options)!;
    }

    public override void Write(Utf8JsonWriter writer, BaseDeviceDifferencesStoreModel value, JsonSerializerOptions options)
        => JsonSerializer.Serialize<object>(writer, value, options);
}
