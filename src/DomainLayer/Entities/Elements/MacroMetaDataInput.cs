/*
 * Serializable description of one macro input: a name, a variable type and a description wrapped
 * in ValuePropertyEx. Type converters are attached to the type and description properties.
 */
using System.ComponentModel;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Entities.Elements;

/// <summary>
/// Данные входа
/// </summary>
[Serializable]
public class MacroMetaDataInput
{
	private string _inputName;

	private VariableType _inputType;

	private ValuePropertyEx _description;

	/// <summary>
	/// Имя
	/// </summary>
	public string InputName { get => _inputName; set => _inputName = value; }

	/// <summary>
	/// Тип
	/// </summary>
	[TypeConverter(typeof(EnumTypeConverter))]
	public VariableType InputType { get => _inputType; set => _inputType = value; }

	/// <summary>
	/// Описание
	/// </summary>
	[TypeConverter(typeof(ValueTypeConverter))]
	public ValuePropertyEx Description { get => _description; set => _description = value; }

	/// <summary>
	/// The description may be null; it is wrapped in a new ValuePropertyEx as given.
	/// </summary>
	public MacroMetaDataInput(string inputName, VariableType inputType, object? description)
	{
		InputName = inputName;
		InputType = inputType;
		Description = new ValuePropertyEx(description);
	}

	/// <summary>
	/// Defaults are an empty name, the Binary type and an empty-string description, so no property
	/// starts out null.
	/// </summary>
	public MacroMetaDataInput()
	{
		InputName = string.Empty;
		InputType = VariableType.Binary;
		Description = new ValuePropertyEx(string.Empty);
	}
}
