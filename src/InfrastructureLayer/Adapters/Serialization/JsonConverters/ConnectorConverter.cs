/*
 * Reads and writes connector store models polymorphically. Read buffers the whole JSON object,
 * looks up its integer Discriminator property, maps it to the simple or feedback connector type,
 * and then deserializes the buffered text as that concrete type. Write serializes by runtime type,
 * so properties of derived types are kept.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Connectors;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Конвертер для моделей хранения соединительных линий.
/// </summary>
public sealed class ConnectorConverter : JsonConverter<BaseConnectorStoreModel>
{
    public override BaseConnectorStoreModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        // ParseValue consumes the whole object and leaves the reader past its end, as a
        // converter's Read must.
        using var jsonDoc = JsonDocument.ParseValue(ref reader);

        if (!jsonDoc.RootElement.TryGetProperty("Discriminator", out var discriminator))
        {
            throw new JsonException();
        }

        // A discriminator that is not a number makes GetInt32 throw before the switch. A number
        // that matches no connector kind throws with a formatted message.
        var type = discriminator.GetInt32() switch
        {
            (int)ConnectorDiscriminator.Simple => typeof(SimpleConnectorStoreModel),
            (int)ConnectorDiscriminator.Feedback => typeof(FeedBackConnectorStoreModel),
            _ => throw new JsonException(string.Format(Resources.Json_ConnectorDiscriminatorNotFound, discriminator))
        };

        // The target is a concrete type, not the base type this converter handles, so the call
        // does not come back here.
        return (BaseConnectorStoreModel)JsonSerializer.Deserialize(jsonDoc.RootElement.GetRawText(), type, options)!;
    }

    /// <summary>
    /// Passing the value as object makes the serializer use its runtime type. This writes the
    /// derived properties and avoids resolving back to this converter.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, BaseConnectorStoreModel value, JsonSerializerOptions options)
        => JsonSerializer.Serialize<object>(writer, value, options);
}
