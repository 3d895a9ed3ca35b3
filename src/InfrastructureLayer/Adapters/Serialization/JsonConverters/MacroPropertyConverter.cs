/*
 * Restores a macro property from JSON to its concrete store model type. The object is buffered
 * with JsonDocument, and its integer Discriminator picks one of nine types in the switch. The
 * buffered text is then deserialized again as that type with the same options. Writing goes
 * through the runtime type, so the concrete properties are saved and can be read back as long as
 * they include Discriminator.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;
using System.Text.Json;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Конвертер для свойств макроса.
/// </summary>
public sealed class MacroPropertyConverter : System.Text.Json.Serialization.JsonConverter<BaseMacroPropertyStoreModel>
{
    /// <summary>
    /// Чтение из JSON.
    /// </summary>
    public override BaseMacroPropertyStoreModel Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType is not JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        using (var document = JsonDocument.ParseValue(ref reader))
        {
            if (!document.RootElement.TryGetProperty("Discriminator", out var typeString))
            {
                throw new JsonException();
            }

            // The integer is cast without a range check. A value with no member is caught by the
            // switch default, and a quoted or non-numeric value makes GetInt32 throw first.
            var elementDiscriminator = (MacroPropertyDiscriminator)typeString.GetInt32();

            // Boolean maps to PrimitivePropertyStoreModel closed over bool, so no other primitive
            // type is recognised here. Every unlisted value ends in a JsonException with no
            // message.
            var type = elementDiscriminator switch
            {
                MacroPropertyDiscriminator.TimeScale
                    => typeof(TimeScaleStoreModel),
                MacroPropertyDiscriminator.ValuePropertyScale
                    => typeof(ValuePropertyScaleStoreModel),
                MacroPropertyDiscriminator.ValueProperty
                    => typeof(ValuePropertyStoreModel),
                MacroPropertyDiscriminator.ListPropertiesControlItems
                    => typeof(ListPropertiesControlItemsStoreModel),
                MacroPropertyDiscriminator.Boolean
                    => typeof(PrimitivePropertyStoreModel<bool>),
                MacroPropertyDiscriminator.NestedMacroProperties
                    => typeof(NestedMacroElementPropertyStoreModel),
                MacroPropertyDiscriminator.ValuePropertyClock
                    => typeof(ValuePropertyClockStoreModel),
                MacroPropertyDiscriminator.ValuePropertyWeek
                    => typeof(ValuePropertyWeekStoreModel),
                MacroPropertyDiscriminator.VariableType
                    => typeof(VariableTypePropertyStoreModel),
                _ => throw new JsonException()
            };

            // Asking for the concrete type, not BaseMacroPropertyStoreModel, keeps the serializer
            // from calling this converter again for the outer object.
            return (BaseMacroPropertyStoreModel)JsonSerializer.Deserialize(document.RootElement.GetRawText(), type, options)!;
        }
    }

    /// <summary>
    /// Запись в JSON.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, BaseMacroPropertyStoreModel value, JsonSerializerOptions options)
    {
        // Writing as object keeps the runtime type, so a PrimitivePropertyStoreModel<bool> is
        // written with its own properties, not only the base ones.
        JsonSerializer.Serialize<object>(writer, value, options);
    }
}
