using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Конвертер для моделей хранения переменных.
/// </summary>
public sealed class VariableInfoConverter : JsonConverter<BaseVariableStoreModel>
{
    /// <summary>
    /// Picks the concrete variable model from the numeric Discriminator property. An unknown or
    /// missing value aborts loading.
    /// </summary>
    public override BaseVariableStoreModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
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

        var type = discriminator.GetInt32() switch
        {
            (int)VariableDiscriminator.RamVariable => typeof(RamVariableStoreModel),
            (int)VariableDiscriminator.NetworkVariable => typeof(NetworkVariableStoreModel),
            (int)VariableDiscriminator.RemoteVariable => typeof(RemoteNetworkVariableStoreModel),
            (int)VariableDiscriminator.ServiceVariable => typeof(ServiceVariableStoreModel),
            (int)VariableDiscriminator.EmptyVariable => typeof(EmptyVariableStoreModel),
            _ => throw new JsonException()
        };

        return (BaseVariableStoreModel)JsonSerializer.Deserialize(jsonDoc.RootElement.GetRawText(), type, options)!;
    }

    /// <summary>
    /// Written as its runtime type, so the derived fields are kept and this converter is not entered again.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, BaseVariableStoreModel value, JsonSerializerOptions options)
        => JsonSerializer.Serialize<object>(writer, value, options);
}
