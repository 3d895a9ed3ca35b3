using Nevron.Diagram;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Domain;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.DomainLayer.Commands;

/// <summary>
/// Команда для выбора дискриптора переменной в соответствии с типом компонентом наличия значений в
/// таблице дискриптор переменных
/// </summary>
public sealed class SelectVariableDescriptorInTableCommand : ICommand
{
	private readonly Element _element;

	private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

	/// <exception cref="InvalidOperationException">
	/// Неподдерживаемый элемент в команде. Поддерживаемые элементы ElementVariable, ElementNetReading и
	/// ElementThatContainsUnusedVariables.
	/// </exception>
	public SelectVariableDescriptorInTableCommand(Element element, IProjectSettingsModelRepository projectSettingsModelRepo)
	{
		if(element is not (ElementVariable or ElementNetReading or ElementThatContainsUnusedVariables))
		{
			throw new InvalidOperationException();
		}

		_element = element;
		_projectSettingsModelRepo = projectSettingsModelRepo;
	}

	/// <exception cref="InvalidOperationException">В элементе не поддерживается целевая операция.</exception>
	/// <exception cref="NotSupportedException">Игнорируемое событие при реализации операции.</exception>
	public void Execute()
	{
		if(_element is not IVariableDescriptorContainer container)
		{
			throw new InvalidOperationException();
		}

		// Works on a clone of the single descriptor, so the "before" value stays fixed while the
		// editor changes the original. Single() throws unless the container holds exactly one
		// descriptor.
		BaseVariableInfo variableInfoBefore = (BaseVariableInfo)(container.GetVariableDescriptors().Single() as ICloneable ?? throw new InvalidOperationException()).Clone();

		// A descriptor that is not a network variable gives the default pointer, so the two
		// pointers still compare equal.
		NetworkVariableValuePointer valuePointerBeut = (variableInfoBefore as INetworkVariableInfo)?.GetValuePointer() ?? default;

		// Each element type opens its own editor; the result is compared with the clone to find
		// out whether anything changed.
		BaseVariableInfo? newVariableInfo = SelectVariableInfo(variableInfoBefore);

		// Relies on the descriptor's Equals override; with reference equality the clone would
		// always count as changed.
		bool isModifiedVariableDescriptor = !Equals(newVariableInfo, variableInfoBefore);

		if(isModifiedVariableDescriptor)
			container
				.SetVariableDescriptor(null,
					newVariableInfo!);

		NetworkVariableValuePointer valuePointerAfter = (variableInfoBefore as INetworkVariableInfo)?.GetValuePointer() ?? default;

		// The program is marked for rebuild only when the descriptor or the value pointer changed,
		// and only if the drawing provides the update service.
		if(isModifiedVariableDescriptor || !Equals(valuePointerBeut, valuePointerAfter))
			((((NDiagramElement)_element).Drawing) as IUpdateUserProgramService)?.SetNeedUpdateProgram();
	}

	/// <summary>
	/// Определение соответствующей таблицы целевой переменной
	/// </summary>
	/// <exception cref="NotSupportedException">Элемент не поддерживается при обработке команды.</exception>
	private BaseVariableInfo? SelectVariableInfo(BaseVariableInfo existVariableInfo) =>
		_element switch
		{
			ElementVariable => VariableEditor.EditVariableProperty(existVariableInfo, _element.Property),
			ElementNetReading => NetworkVariableEditor
				.EditVariableProperty(existVariableInfo, (ElementNetReading.PropertyElementNet)_element.Property,
					_projectSettingsModelRepo),
			ElementThatContainsUnusedVariables => NetworkVariableEditor.EditUnusedVariableProperty(existVariableInfo,
				_projectSettingsModelRepo, _element),
			_ => throw new NotSupportedException()
		};
}
