/*
 * Base for factories that fill a document with a device's inputs and outputs: CreateInputsOutputs
 * first runs the variable index specification on the description, then hands the document to the
 * subclass hook.
 */
using Nevron.Diagram;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Helper;
using ProgramRelayFBD.Proxies;

namespace ProgramRelayFBD.DomainLayer.Factories;

internal abstract class InputOutputBaseDeviceFactory : InputsOutputsBaseFactory
{
	protected readonly DeviceDescription _description;

	protected InputOutputBaseDeviceFactory(DeviceDescription description)
	{
		_description = description ?? throw new ArgumentNullException("description");
	}

	public sealed override void CreateInputsOutputs(NDrawingDocument document)
	{
		InOutDescriptionVariableIndexSpecification.Instance.IsSatisfied(_description);
		AddInputsOutputsToDocument(document);
	}

	protected abstract void AddInputsOutputsToDocument(NDrawingDocument document);

	/// <summary>
	/// The mapping is lazy: each module is resolved only when enumerated, so the proxy must still
	/// be alive at that time.
	/// </summary>
	protected static IEnumerable<IInputOutputModule> GetModules(IEnumerable<InOutDescription> descriptions, DynamicInOutProxy dynamicInOutProxy, IModuleHost host)
	{
		return descriptions.Select((InOutDescription item) => dynamicInOutProxy.GetModule(item, host));
	}
}
