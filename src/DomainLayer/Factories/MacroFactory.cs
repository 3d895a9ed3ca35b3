/*
 * Creates macro documents from device descriptions through one shared instance. Both public
 * methods work on a clone of the description; the empty variant also replaces the input and output
 * lists with empty ones first.
 */
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.DomainLayer.Factories;

public class MacroFactory : IMacroFactory
{
	private static readonly MacroFactory _instance = new MacroFactory();

	public static MacroFactory Instance => _instance;

	private MacroFactory()
	{
	}

	public Macro CreateEmptyMacro(DeviceDescription description)
	{
		DeviceDescription macroDescription = description.Clone();
		macroDescription.InputDescriptions = new List<InOutDescription>();
		macroDescription.OutputDescriptions = new List<InOutDescription>();
		return CreateDefaultMacro(macroDescription);
	}

	public Macro CreateMacro(DeviceDescription description)
	{
		return CreateDefaultMacro(description.Clone());
	}

	private static Macro CreateDefaultMacro(DeviceDescription macroDescription)
	{
		// Every macro gets the macro inputs/outputs factory and service variable descriptors, and
		// starts marked as modified.
		Macro macro = new DrawingDocument.Builder<Macro>(macroDescription).SetInputsOutputsFactory(new InputsOutputsMacroFactory()).AddServiceVariableDescriptors().GetResult();
		macro.IsModified = true;
		return macro;
	}
}
