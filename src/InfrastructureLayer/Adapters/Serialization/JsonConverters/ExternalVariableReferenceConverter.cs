/*
 * Reads an external variable reference by buffering the JSON object and reading its integer
 * Discriminator. The switch maps that value to either the container reference type or the Modbus
 * master reference type, and the same text is then deserialized again as that type. Write
 * serializes the value as its runtime type.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences;
using System.Text.Json;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Конвертер для различных ссылок на внешние переменные.
/// </summary>
public sealed class ExternalVariableReferenceConverter : System.Text.Json.Serialization.JsonConverter<BaseExternalVariableReferenceStoreModel>
{
    /// <summary>
    /// Чтение ссылки на внешнюю переменную из JSON.
    /// </summary>
    public override BaseExternalVariableReferenceStoreModel Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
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

            // The cast is unchecked, so a number with no matching member falls to the switch
            // default. A non-number Discriminator makes GetInt32 throw first.
            var elementDiscriminator = (ExternalVariableReferenceDiscriminator)typeString.GetInt32();

            // Only two kinds are mapped. Any other value throws a JsonException without a message,
            // unlike the element converter.
            var type = elementDiscriminator switch
            {
                ExternalVariableReferenceDiscriminator.ReferenceFromContainer
                    => typeof(VariableReferenceFromContainerStoreModel),
                ExternalVariableReferenceDiscriminator.ReferenceFromMasterModbus
                    => typeof(VariableReferenceFromMasterModbusStoreModel),
                _ => throw new JsonException()
            };

            return (BaseExternalVariableReferenceStoreModel)JsonSerializer.Deserialize(document.RootElement.GetRawText(), type, options)!;
        }
    }

    /// <summary>
    /// Запись элемента в JSON.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, BaseExternalVariableReferenceStoreModel value, JsonSerializerOptions options)
    {
        JsonSerializer.Serialize<object>(writer, value, options);
    }
}
