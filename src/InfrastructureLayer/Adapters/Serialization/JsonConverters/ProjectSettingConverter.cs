/*
 * Restores a project setting to its concrete store model type. The JSON object is buffered, its
 * integer Discriminator picks one of ten types, and the same text is deserialized again as that
 * type with the same options. The types come from several namespaces, including device interfaces,
 * master devices, extension modules and the container store models. DeviceModuleModel and
 * DeviceExtensionModelVer2 map to two different device module types. Write serializes the runtime
 * type, so a stored setting loads again only if it carries its Discriminator.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;
using ProgramRelayFBD.Properties;
using System.Text.Json;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Конвертер для настроек проекта.
/// </summary>
public sealed class ProjectSettingConverter : System.Text.Json.Serialization.JsonConverter<BaseProjectSettingStoreModel>
{
    /// <summary>
    /// Чтение из JSON-формата.
    /// </summary>
    /// <param name="reader">Объект чтения Json.</param>
    /// <param name="typeToConvert">Тип элемента.</param>
    /// <param name="options">Параметры конвертации в json.</param>
    /// <returns>Возвращает модель хранилища, которая была прочитана из json.</returns>
    /// <exception cref="JsonException">Дискриминатор настроек проекта не найден.</exception>
    public override BaseProjectSettingStoreModel Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
    {
        // The reader must be on the start of an object; any other token is rejected before
        // buffering.
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        // ParseValue consumes the whole object, so the reader ends on its closing token as the
        // serializer expects. The using block returns the document's buffers afterwards.
        using (var document = JsonDocument.ParseValue(ref reader))
        {
            // The lookup is case-sensitive, so the property must be written exactly as
            // "Discriminator".
            if (!document.RootElement.TryGetProperty("Discriminator", out var typeString))
            {
                throw new JsonException();
            }

            // GetInt32 throws for a non-number or a value beyond 32 bits. The cast itself accepts
            // any integer, leaving unknown values to the switch default.
            var elementDiscriminator = (ProjectSettingDiscriminator)typeString.GetInt32();

            // Unlike the primitive and element converters, an unknown setting kind throws a
            // JsonException with no message text.
            var type = elementDiscriminator switch
            {
                ProjectSettingDiscriminator.MainDevice
                    => typeof(MainDeviceStoreModel),
                ProjectSettingDiscriminator.DateTime
                    => typeof(DateTimeStoreModel),
                ProjectSettingDiscriminator.MappingParameters
                    => typeof(MappingParametersStoreModel),
                ProjectSettingDiscriminator.Rs485Interface
                    => typeof(Rs485InterfaceStoreModel),
                ProjectSettingDiscriminator.RemoteSlaveDevice
                    => typeof(RemoteDeviceStoreModel),
                ProjectSettingDiscriminator.SymbolScreen
                    => typeof(SymbolScreenStoreModel),
                ProjectSettingDiscriminator.AlgorithmProperties
                    => typeof(AlgorithmPropertiesStoreModel),
                ProjectSettingDiscriminator.DeviceModuleModel
                    => typeof(ExtensionModules.DeviceModuleStoreModel),
                ProjectSettingDiscriminator.DeviceExtensionModelVer2
                    => typeof(DeviceExtensionStoreModel),
                ProjectSettingDiscriminator.InputFilter
                    => typeof(InputFilterStoreModel),
                _ => throw new JsonException()
            };

            // Reading as the concrete type avoids a second call to this converter for the outer
            // object, while options such as naming rules still apply.
            return (BaseProjectSettingStoreModel)JsonSerializer.Deserialize(document.RootElement.GetRawText(), type, options)!;
        }
    }

    /// <summary>
    /// Запись в JSON-формат.
    /// </summary>
    /// <param name="writer">Объект для записи JSON.</param>
    /// <param name="value">Модель хранилища.</param>
    /// <param name="options">Параметры конвертации.</param>
    public override void Write(Utf8JsonWriter writer, BaseProjectSettingStoreModel value, JsonSerializerOptions options)
    {
        // Writing as object makes the serializer use the runtime type, so all properties of the
        // concrete setting are saved.
        JsonSerializer.Serialize<object>(writer, value, options);
    }
}
