/*
 * Serializable description of one macro output, mirroring the input form: a name, a variable type
 * and a ValuePropertyEx description, with type converters on the type and description properties.
 */
using System.ComponentModel;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Entities.Elements;

/// <summary>
/// Данные выхода
/// </summary>
[Serializable]
public class MacroMetaDataOutput
{
	private string _outputName;

	private VariableType _outputType;

	private ValuePropertyEx _description;

	/// <summary>
	/// Имя
	/// </summary>
	public string OutputName { get => _outputName; set => _outputName = value; }

	/// <summary>
	/// Тип
	/// </summary>
	[TypeConverter(typeof(EnumTypeConverter))]
	public VariableType OutputType { get => _outputType; set => _outputType = value; }

	/// <summary>
	/// Описание
	/// </summary>
	[TypeConverter(typeof(ValueTypeConverter))]
	public ValuePropertyEx Description { get => _description; set => _description = value; }

	/// <summary>
	/// A null description is passed straight into the ValuePropertyEx wrapper.
	/// </summary>
	public MacroMetaDataOutput(string outputName, VariableType outputType, object? description)
	{
		OutputName = outputName;
		OutputType = outputType;
		Description = new ValuePropertyEx(description);
	}

	/// <summary>
	/// Starts with an empty name, the Binary type and an empty-string description, so a freshly
	/// created output has no null members.
	/// </summary>
	public MacroMetaDataOutput()
	{
		OutputName = string.Empty;
		OutputType = VariableType.Binary;
		Description = new ValuePropertyEx(string.Empty);
	}
}
