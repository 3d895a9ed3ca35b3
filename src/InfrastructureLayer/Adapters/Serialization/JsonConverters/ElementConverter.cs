/*
 * Reads a JSON object into the concrete element store model chosen by its integer Discriminator
 * property, and writes an element back using its runtime type. Read loads the whole object into a
 * JsonDocument and looks up Discriminator. The switch maps that value to one store model type, and
 * the buffered text is then deserialized again as that type with the same options. Because the
 * second pass asks for the concrete type and not BaseElementStoreModel, the outer object does not
 * come back to this converter. A new element kind needs both an enum member and a switch arm here.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using ProgramRelayFBD.Properties;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Конвертер для различных элементов.
/// </summary>
public sealed class ElementConverter : System.Text.Json.Serialization.JsonConverter<BaseElementStoreModel>
{
    /// <summary>
    /// The constructor is internal, so only code inside this assembly can create the converter and
    /// add it to serializer options.
    /// </summary>
    internal ElementConverter()
    {
    }

    /// <summary>
    /// Чтение элемента из JSON.
    /// </summary>
    public override BaseElementStoreModel Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
    {
        // Read only accepts the start of an object, so an array, number or string where an element
        // is expected is rejected. A JSON null normally never reaches here, because the serializer
        // handles null for reference types itself.
        if (reader.TokenType is not JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        // ParseValue consumes the whole object and leaves the reader on its closing token, which
        // is where the serializer expects it after Read. The using block releases the document's
        // pooled buffers once the model is built.
        using (var document = JsonDocument.ParseValue(ref reader))
        {
            // The name is matched exactly, including case, so an object stored as "discriminator"
            // fails here.
            if (!document.RootElement.TryGetProperty("Discriminator", out var typeString))
            {
                throw new JsonException();
            }

            // GetInt32 throws InvalidOperationException for a quoted value such as "5" and
            // FormatException for a number outside 32 bits. The cast does not check the value, so
            // an integer with no enum member reaches the last switch arm.
            var elementDiscriminator = (ElementDiscriminator)typeString.GetInt32();

            // An unmapped value throws a JsonException. Its message is the
            // Json_ElementDiscriminatorNotFound resource text with the raw Discriminator text
            // inserted.
            var type = elementDiscriminator switch
            {
                ElementDiscriminator.ElementVariable
                    => typeof(VariableReadingElementStoreModel),
                ElementDiscriminator.InputDynamic
                    => typeof(InputDynamicStoreModel),
                ElementDiscriminator.OutputDynamic
                    => typeof(OutputDynamicStoreModel),
                ElementDiscriminator.ElementAnalogInput
                    => typeof(StoreModels.ElementInputAnalogStoreModel),
                ElementDiscriminator.ElementAnalogOutput
                    => typeof(StoreModels.ElementOutputAnalogStoreModel),
                ElementDiscriminator.ElementInput
                    => typeof(StoreModels.ElementInputStoreModel),
                ElementDiscriminator.ElementOutput
                    => typeof(StoreModels.ElementOutputStoreModel),
                ElementDiscriminator.ElementVarStore
                    => typeof(VariableWritingElementStoreModel),
                ElementDiscriminator.ElementBlink
                    => typeof(StoreModels.ElementBlinkStoreModel),
                ElementDiscriminator.ElementTof
                    => typeof(StoreModels.ElementTofStoreModel),
                ElementDiscriminator.ElementTp
                    => typeof(StoreModels.ElementTpStoreModel),
                ElementDiscriminator.ElementTon
                    => typeof(StoreModels.ElementTonStoreModel),
                ElementDiscriminator.ElementRtrig
                    => typeof(StoreModels.ElementRtrigStoreModel),
                ElementDiscriminator.ElementFtrig
                    => typeof(StoreModels.ElementFtrigStoreModel),
                ElementDiscriminator.ElementRs
                    => typeof(StoreModels.ElementRsStoreModel),
                ElementDiscriminator.ElementSr
                    => typeof(StoreModels.ElementSrStoreModel),
                ElementDiscriminator.ElementDtrig
                    => typeof(StoreModels.ElementDtrigStoreModel),
                ElementDiscriminator.ElementLogic
                    => typeof(StoreModels.ElementLogicStoreModel),
                ElementDiscriminator.ElementAriphmetic
                    => typeof(StoreModels.ElementAriphmeticStoreModel),
                ElementDiscriminator.ElementBitFunction
                    => typeof(StoreModels.ElementBitFunctionStoreModel),
                ElementDiscriminator.ElementCompare
                    => typeof(StoreModels.ElementCompareFunctionStoreModel),
                ElementDiscriminator.ElementFSel
                    => typeof(StoreModels.ElementFSelStoreModel),
                ElementDiscriminator.ElementShift
                    => typeof(StoreModels.ElementShiftStoreModel),
                ElementDiscriminator.ElementConvertation
                    => typeof(StoreModels.ElementConvertationStoreModel),
                ElementDiscriminator.ElementCounterCt
                    => typeof(StoreModels.ElementCounterCtStoreModel),
                ElementDiscriminator.ElementCounterCtu
                    => typeof(StoreModels.ElementCounterCtuStoreModel),
                ElementDiscriminator.ElementClock
                    => typeof(StoreModels.ElementClockStoreModel),
                ElementDiscriminator.ElementClockWeek
                    => typeof(StoreModels.ElementClockWeekStoreModel),
                ElementDiscriminator.ElementConstant
                    => typeof(StoreModels.ElementConstantStoreModel),
                ElementDiscriminator.PidElement
                    => typeof(StoreModels.PidElementStoreModel),
                ElementDiscriminator.PidWithValveElement
                    => typeof(StoreModels.PidWithValveElementStoreModel),
                ElementDiscriminator.ElementLoadFb
                    => typeof(StoreModels.ElementLoadFbStoreModel),
                ElementDiscriminator.ElementNetReading
                    => typeof(StoreModels.Elements.NetworkVariableReadingElementStoreModel),
                ElementDiscriminator.ElementNetWriting
                    => typeof(StoreModels.Elements.NetworkVariableWritingElementStoreModel),
                ElementDiscriminator.ModuleInputElement
                    => typeof(StoreModels.Elements.ModuleInputElementStoreModel),
                ElementDiscriminator.ModuleOutputElement
                    => typeof(StoreModels.Elements.ModuleOutputElementStoreModel),
                ElementDiscriminator.ElementMacro
                    => typeof(StoreModels.Elements.ElementMacroStoreModel),
                ElementDiscriminator.MacroInput
                    => typeof(StoreModels.MacroInputStoreModel),
                ElementDiscriminator.MacroOutput
                    => typeof(StoreModels.MacroOutputStoreModel),
                ElementDiscriminator.StFunctionElement
                    => typeof(StoreModels.Elements.StFunctionElementStoreModel),
                _ => throw new JsonException(string.Format(Resources.Json_ElementDiscriminatorNotFound, typeString))
            };

            // The buffered object is turned back into text and read as the chosen type with the
            // same options, so naming rules and other converters still apply to its properties.
            // The null-forgiving operator relies on the root being an object, never a JSON null.
            return (BaseElementStoreModel)JsonSerializer.Deserialize(document.RootElement.GetRawText(), type, options)!;
        }
    }

    /// <summary>
    /// Запись элемента в JSON.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, BaseElementStoreModel value, JsonSerializerOptions options)
    {
        // Serializing as object makes the serializer use the runtime type, so every property of
        // the concrete element is written. Read can only load the result if it contains the
        // integer Discriminator.
        JsonSerializer.Serialize<object>(writer, value, options);
    }
}
