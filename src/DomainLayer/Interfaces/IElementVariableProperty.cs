/*
 * Links an element to a variable by its id and a settable descriptor.
 */
namespace ProgramRelayFBD.DomainLayer.Interfaces;

internal interface IElementVariableProperty
{
	public Guid VariableUniqueId { get; }
	public BaseVariableInfo VariableDescriptor { get; set; }
}
