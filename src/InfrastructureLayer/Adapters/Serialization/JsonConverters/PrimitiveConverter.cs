/*
 * Reads a primitive store model by buffering the JSON object and mapping its integer Discriminator
 * to one of nine concrete types. The buffered text is then deserialized again as that type with
 * the same options. Writing serializes the value as its runtime type, so the concrete properties,
 * including the Discriminator that Read needs, must belong to that type.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;
using ProgramRelayFBD.Properties;
using System.Text.Json;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Конвертер для примитивов.
/// </summary>
public sealed class PrimitiveConverter : System.Text.Json.Serialization.JsonConverter<BasePrimitiveStoreModel>
{
    /// <summary>
    /// Чтение из JSON-формата.
    /// </summary>
    public override BasePrimitiveStoreModel Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType is not JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        // ParseValue reads the entire object and leaves the reader on its end token, as the
        // serializer requires; disposing the document frees its pooled memory.
        using (var document = JsonDocument.ParseValue(ref reader))
        {
            if (!document.RootElement.TryGetProperty("Discriminator", out var typeString))
            {
                throw new JsonException();
            }

            // The unchecked cast lets any 32-bit integer through, and the switch decides whether
            // it is known.
            var elementDiscriminator = (PrimitiveDiscriminator)typeString.GetInt32();

            // An unknown value gives a JsonException whose message is the
            // Json_PrimitiveDiscriminatorNotFound resource with the raw Discriminator text
            // inserted.
            var type = elementDiscriminator switch
            {
                PrimitiveDiscriminator.CustomPath
                    => typeof(CustomPathPrimitiveStoreModel),
                PrimitiveDiscriminator.Text
                    => typeof(TextPrimitiveStoreModel),
                PrimitiveDiscriminator.PinLine
                    => typeof(PinLinePrimitiveStoreModel),
                PrimitiveDiscriminator.Line
                    => typeof(LinePrimitiveStoreModel),
                PrimitiveDiscriminator.AutoText
                    => typeof(AutoTextPrimitiveStoreModel),
                PrimitiveDiscriminator.EllipsePath
                    => typeof(EllipsePathPrimitiveStoreModel),
                PrimitiveDiscriminator.EllipseText
                    => typeof(EllipseTextPrimitiveStoreModel),
                PrimitiveDiscriminator.RectanglePath
                    => typeof(RectanglePathPrimitiveStoreModel),
                PrimitiveDiscriminator.PolygonPath
                    => typeof(PolygonPathStoreModel),
                _ => throw new JsonException(string.Format(Resources.Json_PrimitiveDiscriminatorNotFound, typeString))
            };

            // The concrete type is not BasePrimitiveStoreModel, so the outer object is read by the
            // serializer's default handling and not by this converter again.
            return (BasePrimitiveStoreModel)JsonSerializer.Deserialize(document.RootElement.GetRawText(), type, options)!;
        }
    }

    /// <summary>
    /// Запись в JSON-формат.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, BasePrimitiveStoreModel value, JsonSerializerOptions options)
    {
        // Serializing as object selects the runtime type, so the derived primitive's own
        // properties are written.
        JsonSerializer.Serialize<object>(writer, value, options);
    }
}
