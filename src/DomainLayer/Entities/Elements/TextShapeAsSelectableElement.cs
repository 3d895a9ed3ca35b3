using Nevron.Diagram;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.Entities.Elements;

/// <summary>
/// Lets a plain text block be selected, showing its Tag as the properties.
/// </summary>
internal sealed class TextShapeAsSelectableElement : ISelectableElement
{
	private readonly NTextShape _textShape;

	public TextShapeAsSelectableElement(NTextShape textShape)
	{
		_textShape = textShape;
	}

	public string Title => Resources.TextBlock;

	/// <summary>
	/// Метод получения свойства выбранного элемента
	/// </summary>
	/// <returns>Объект, описывающий свойства заданного члена</returns>
	public object? GetSelectableElementProperty() => _textShape.Tag;
}
