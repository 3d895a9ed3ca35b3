using System.IO;
using System.Text.Json;
using System.Drawing;
using System.Drawing.Imaging;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Конвертер для изображений PNG.
/// </summary>
public sealed class ImageConverter : System.Text.Json.Serialization.JsonConverter<Image>
{
    /// <summary>
    /// Чтение из JSON.
    /// </summary>
    public override Image Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
    {
        // A null JSON string is rejected as malformed. Text that is not valid Base64 makes
        // FromBase64String throw a FormatException.
        // The stream must stay open for the lifetime of the image, so it is not disposed here.
        var stream = new MemoryStream(System.Convert.FromBase64String(reader.GetString() ?? throw new JsonException()));
        return Image.FromStream(stream);
    }

    /// <summary>
    /// Запись в JSON.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, Image value, JsonSerializerOptions options)
    {
        using (var stream = new MemoryStream())
        {
            // Images are always written as PNG, whatever format they were loaded from.
            value.Save(stream, ImageFormat.Png);

            writer.WriteStringValue(System.Convert.ToBase64String(stream.ToArray()));
        }
    }
}
