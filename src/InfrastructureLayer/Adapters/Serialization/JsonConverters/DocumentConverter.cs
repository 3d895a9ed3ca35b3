/*
 * Reads and writes top-level documents polymorphically, choosing between a project document and a
 * macro. Read buffers the JSON object, reads its integer Discriminator, selects the concrete model
 * and deserializes the object's raw text as that type. Write serializes by runtime type.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Конвертер для моделей хранения документов.
/// </summary>
public sealed class DocumentConverter : JsonConverter<BaseDocumentStoreModel>
{
    public override BaseDocumentStoreModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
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

        // Project and Macro are the only accepted values. Anything else throws a JsonException
        // without a message.
        var type = discriminator.GetInt32() switch
        {
            (int)DocumentDiscriminator.Project => typeof(ProjectDocumentStoreModel),
            (int)DocumentDiscriminator.Macro => typeof(MacroStoreModel),
            _ => throw new JsonException()
        };

        // The result is non-null because the input is a JSON object, not a null literal.
        return (BaseDocumentStoreModel)JsonSerializer.Deserialize(jsonDoc.RootElement.GetRawText(), type, options)!;
    }

    /// <summary>
    /// Passing the value as object keeps the properties of the derived document type.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, BaseDocumentStoreModel value, JsonSerializerOptions options)
        => JsonSerializer.Serialize<object>(writer, value, options);
}
