/*
 * Builds an HTML-formatted report on the main device and each module found in its slots, and
 * copies the analog output types it reads into the project's analog output blocks.
 * GetDeviceInformation detects the devices, opens each port and appends the name, version, cycle
 * time, output types and algorithm parameters to one list. While reading the main device it
 * replaces the stored output type map. ExportToProject later applies that map, so export needs a
 * scan first.
 */
namespace ProgramRelayFBD.ApplicationLayer;

using System.Collections.Generic;
using System.Threading.Tasks;
using Factories;
using DeviceDiscovery;
using DomainLayer;
using DomainLayer.Entities;
using Nevron.Diagram;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using System.Linq;
using System;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using Properties;

/// <summary>
/// Представляет класс, предназначенный для выполнения сервиса чтения информации об устройстве по протоколу производителя
/// </summary>
/// <remarks>
/// Класс предназначен для выполнения сервиса чтения информации об устройстве по протоколу производителя
/// </remarks>
internal sealed class ReadDeviceInformationByJalmenexProtocolService : IReadDeviceInformationService
{
    private readonly DeviceDescription _projectDevice;
    private readonly DeviceDescription _connectedDevice;
    private readonly DrawingDocument _project;
    private readonly IProjectSettingsModelRepository _deviceAdjustmentOptionsRepo;
    private readonly IDeviceTargetRepository _loadedTargetRepo;
    private readonly Device _device;
    /// <summary>
    /// Maps a zero-based analog output index to its read type. It is empty until a scan reads the
    /// main device, and each such scan replaces it rather than merging into it.
    /// </summary>
    private Dictionary<int, TypeInputEnum> _typeOutputs = new();

    /// <summary>
    /// Инициализирует новый объект <see cref="ReadDeviceInformationByJalmenexProtocolService"/>
    /// </summary>
    /// <param name="projectDevice">устройство проекта</param>
    /// <param name="connectedDevice">подключаемое устройство</param>
    /// <param name="project">проект</param>
    /// <exception cref="T:System.ArgumentNullException">
    /// <paramref name="projectDevice"/>, <paramref name="connectedDevice"/> либо <paramref name="project"/> является пустой ссылкой
    /// </exception>
    public ReadDeviceInformationByJalmenexProtocolService(DeviceDescription projectDevice, DeviceDescription connectedDevice,
        DrawingDocument project, IProjectSettingsModelRepository deviceAdjustmentOptionsRepo, IDeviceTargetRepository loadedTargetRepo, Device device)
    {
        _projectDevice = projectDevice ?? throw new ArgumentNullException(nameof(projectDevice));
        _connectedDevice = connectedDevice ?? throw new ArgumentNullException(nameof(connectedDevice));
        _project = project ?? throw new ArgumentNullException(nameof(project));
        _deviceAdjustmentOptionsRepo = deviceAdjustmentOptionsRepo;
        _loadedTargetRepo = loadedTargetRepo;
        _device = device;
    }

    /// <summary>
    /// Определяет, возможен ли экспорт
    /// </summary>
    public bool IsExportEnabled => _projectDevice.Equals(_connectedDevice) &&
                                   GetOutputAnalogElements(_project).Any();

    /// <summary>
    /// Получает картинку устройства
    /// </summary>
    public Image Image => GetImage(_connectedDevice.Image);

    /// <summary>
    /// Предоставляет функциональность для экспорта
    /// </summary>
    public void ExportToProject()
    {
        var outputs = GetOutputAnalogElements(_project).ToList();

        // The counts are compared before any block changes, so a mismatch leaves every output type
        // untouched.
        if (_projectDevice.GetAnalogOutputCount() != _connectedDevice.GetAnalogOutputCount())
        {
            throw new InvalidOperationException(Resources.String451);
        }

        foreach (var output in outputs)
        {
            // Each block's IndexAnaloque must be a key filled by the last scan. A block whose
            // output failed to read, or an export before any scan, throws here; blocks handled
            // earlier in the loop keep their new type.
            if (!_typeOutputs.TryGetValue(output.IndexAnaloque, out var type))
            {
                throw new InvalidOperationException(Resources.AnalogOutputTypeNotRead);
            }

            var variable = (ElementOutputAnalogue.PropertyOutputAnalogue)output.Property;

            variable.OutputType = type;
        }
    }

    /// <summary>
    /// Возвращает результат выполнения сервиса в виде ответа
    /// </summary>
    public async Task<IEnumerable<string>> GetDeviceInformation()
    {
        var responseDeviceAdjustmentOptionsAlgorithm =
            _deviceAdjustmentOptionsRepo.GetOnlyOneModel<AlgorithmPropertiesModel>();

        // A missing algorithm model gives an empty list. Each parameter is cloned because
        // ReadParameter stores the value and error on the object it is given. The same clones are
        // reused for every device in the scan.
        var algorithmParameters = (responseDeviceAdjustmentOptionsAlgorithm
                ?.GetDeviceParameters(new DeviceParameterFactory()).Cast<Parameter>() ?? Enumerable.Empty<Parameter>())
            .Select(item => (Parameter)item.Clone()).ToList();

        var result = new List<string>();

        var detectDeviceService = new DetectDevicesService(_loadedTargetRepo);

        // Detection and all port traffic run on a thread-pool thread. The callback for
        // unidentified devices appends to the same result list.
        return await Task.Run(() =>
        {
            foreach (var item in detectDeviceService.DetectStartingFromMainDevice(_device, (unknowDevice) =>
                     {
                         result.Add(string.Format(Resources.DeviceNotDefined, unknowDevice));
                     }))
            {
                var slotAddress = item.slotAddress;

                // Slot address 0 marks the main device. Any other address is the format argument
                // of the slot heading; for example, address 2 puts 2 into the heading.
                result.Add(slotAddress == 0
                    ? "<font color='DarkCyan'><b>" + Resources.MainDevice + ":</b></font>"
                    : string.Format( "<font color='DarkCyan'><b>" + Resources.SlotWithNumber + ":</b></font>", slotAddress));

                var device = item.device;

                try
                {
                    // If the port cannot be opened, only a notice is added, and the finally block
                    // still calls TryClosePort.
                    if (!device.TryOpenPort())
                    {
                        result.Add("<br/>" + Resources.String420 + "<br/>");
                        continue;
                    }

                    var deviceDescriptionResult = item.deviceDescription;

                    if (deviceDescriptionResult is null)
                    {
                        continue;
                    }

                    result.Add(string.Format(Resources.DeviceInformationJalmenexDeviceName, deviceDescriptionResult.Name));
                    result.Add(GetVersionInformation(device));

                    // Over Modbus a slot's module is the container proxy, which reads only its name and version.
                    if (device is not Device relay)
                    {
                        continue;
                    }

                    result.Add(GetCycleInformation(relay));

                    result.AddRange(GetAnalogOutputInformation(deviceDescriptionResult, relay));

                    if (deviceDescriptionResult.HasExtendedDevParameter)
                    {
                        result.AddRange(GetAlgorithmInformation(algorithmParameters, relay));
                    }
                }
                finally
                {
                    // This runs on every exit from the try block, including skipped devices and
                    // exceptions from the reads.
                    device.TryClosePort();
                }
            }

            return result;
        });
    }

    private static IEnumerable<string> GetAlgorithmInformation(IEnumerable<Parameter> algorithmParameters,
        Device device)
    {
        // The query is lazy, so the reads happen when AddRange enumerates it inside the try block.
        // A successful read shows the value as HTML; a failed one shows the error text.
        return algorithmParameters.Select(p => new { result = device.ReadParameter(p), parameter = p }).Select(pair =>
            "<b>" + pair.parameter.Description + ":</b> " +
            (pair.result ? pair.parameter.Value.ToHtml() : pair.parameter.Error));
    }

    private static string GetVersionInformation(IDevice device)
    {
        // Only formats the value Ver holds at this point; no read is issued here.
        return string.Format(Resources.DeviceInformationJalmenexDeviceVersion, device.Ver.Value);
    }

    private static string GetCycleInformation(Device device)
    {
        // If the read fails, the method returns an empty string, which the caller still adds as a
        // report line.
        var cyclParameter = new Parameter("cycl", typeof(ushort));
        var result = device.ReadParameter(cyclParameter);

        if (result is false)
        {
            return "";
        }

        // Dividing by 100 and formatting with two decimals turns a raw 1250 into 12.50.
        var cyclCalc = (float)ushort.Parse(cyclParameter.Value) / 100;

        var resultString = Resources.String449 + " " + cyclCalc.ToString("F2") + " " + Resources.String199;

        return resultString;
    }

    private IEnumerable<string> GetAnalogOutputInformation(DeviceDescription deviceDescription, Device device)
    {
        if (deviceDescription == null)
        {
            throw new ArgumentNullException("deviceDescription");
        }

        if (deviceDescription.GetAnalogOutputCount() > 0)
        {
            var result = new List<string>();
            var typeOutputs = new Dictionary<int, TypeInputEnum>();
            // Only the main device's types are kept for the export, so a scan over several slots
            // leaves them in the map and not those of a module in a slot.
            if (device == _device)
            {
                // The map is installed before it is filled, so an exception in the loop leaves a
                // partly filled map in place.
                _typeOutputs = typeOutputs;
            }

            var outputParameter = new Parameter("POU", typeof(TypeOutputEnum), Resources.String278);

            for (int i = 0; i < deviceDescription.GetAnalogOutputCount(); i++)
            {
                // The label counts from 1 while the map key i counts from 0, so output 1 in the
                // report is key 0.
                var formattedString = string.Format(Resources.String450 + " ", i + 1);

                // One parameter object serves every output; SetIndex points it at output i before
                // each read.
                outputParameter.SetIndex(i);

                // A failed read is shown in red and adds no map entry, so ExportToProject later
                // rejects that output.
                if (!device.ReadParameter(outputParameter))
                {
                    result.Add(formattedString + "<font color='Firebrick'>" + outputParameter.Error + "</font>");
                }
                else
                {
                    // Enum.Parse needs the read value to be a member name or number. TOE_ANLG and
                    // TOE_ANALOG both map to the analogue type.
                    var typeOutputEnum = (TypeOutputEnum)Enum.Parse(typeof(TypeOutputEnum), outputParameter.Value);

                    switch (typeOutputEnum)
                    {
                        case TypeOutputEnum.TOE_DISC:
                            typeOutputs[i] = TypeInputEnum.Discret;
                            result.Add(formattedString + Resources.String255);
                            break;
                        case TypeOutputEnum.TOE_ANLG:
                        case TypeOutputEnum.TOE_ANALOG:
                            typeOutputs[i] = TypeInputEnum.Analogue;
                            result.Add(formattedString + Resources.String256);
                            break;

                        default:
                            // Any other value ends the whole scan. The port is closed, and the
                            // exception surfaces when GetDeviceInformation is awaited.
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }

            return result;
        }

        // With no analog outputs nothing is read, and the stored type map keeps its previous
        // contents.
        return Enumerable.Empty<string>();
    }

    private Image GetImage(string imageFileName)
    {
        try
        {
            var imageFile = Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory,
                imageFileName);

            // The file name is resolved against the application's base directory; if the file is
            // missing, the result is null.
            return File.Exists(imageFile) ? new Bitmap(imageFile) : null;
        }
        catch (ArgumentException e)
        {
            // ArgumentException also covers ArgumentNullException from a null name and a file
            // Bitmap cannot load as an image; all of these are only traced.
            Trace.WriteLine(e.Message);
            return null;
        }
    }

    /// <summary>
    /// Collects every ElementOutputAnalogue among each layer's Nodes. The query is lazy and walks
    /// the drawing again each time it is enumerated.
    /// </summary>
    private static IEnumerable<ElementOutputAnalogue> GetOutputAnalogElements(DrawingDocument document) =>
        document.Layers.Nodes
            .Cast<NLayer>()
            .SelectMany(layer => layer.Nodes.OfType<ElementOutputAnalogue>());
}
