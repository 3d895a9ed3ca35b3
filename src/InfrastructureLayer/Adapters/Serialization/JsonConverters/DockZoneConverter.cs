/*
 * Reads and writes the store models of the docking layout polymorphically. Read checks for an
 * object start, parses the whole object and reads its integer Discriminator. It maps that number
 * to one of six zone and host model types and deserializes the raw object text as that type. Write
 * serializes by runtime type, so nested zones of different kinds each keep their own properties.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Конвертер для моделей панелей скомпонованных документов.
/// </summary>
public sealed class DockZoneConverter : JsonConverter<BaseDockZoneStoreModel>
{
    public override BaseDockZoneStoreModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        // The whole object is parsed before the discriminator is read, so the property may appear
        // in any position within it.
        using var jsonDoc = JsonDocument.ParseValue(ref reader);

        if (!jsonDoc.RootElement.TryGetProperty("Discriminator", out var discriminator))
        {
            throw new JsonException();
        }

        // Six values are mapped, from control hosts up to the root zone and plain dock zones. An
        // unknown value throws with the resource message.
        var type = discriminator.GetInt32() switch
        {
            (int)DockZoneDiscriminator.ControlHost => typeof(ControlHostStoreModel),
            (int)DockZoneDiscriminator.DockingPanelHost => typeof(DockingPanelHostStoreModel),
            (int)DockZoneDiscriminator.DocumentHost => typeof(DocumentHostStoreModel),
            (int)DockZoneDiscriminator.DocumentViewHost => typeof(DocumentViewHostStoreModel),
            (int)DockZoneDiscriminator.RootDockZone => typeof(RootDockZoneStoreModel),
            (int)DockZoneDiscriminator.DockZone => typeof(DockZoneStoreModel),
            _ => throw new JsonException(string.Format(Resources.Json_DockZoneDiscriminatorNotFound, discriminator))
        };

        // Nested zones inside this model can come back through this converter, since they use the
        // base type.
        return (BaseDockZoneStoreModel)JsonSerializer.Deserialize(jsonDoc.RootElement.GetRawText(), type, options)!;
    }

    public override void Write(Utf8JsonWriter writer, BaseDockZoneStoreModel value, JsonSerializerOptions options)
        => JsonSerializer.Serialize<object>(writer, value, options);
}
