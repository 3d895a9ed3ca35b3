/*
 * Wrapper state that passes RefreshElement through to the wrapped state unchanged. Defreeze
 * returns that same wrapped object, so a freeze followed by Defreeze gives back the original
 * state.
 */
namespace ProgramRelayFBD.DomainLayer.States;

using System;

using ProgramRelayFBD.States;

internal sealed class ElementFreezedState : BaseElementState
{
    private readonly BaseElementState _elementState;

    public ElementFreezedState(BaseElementState elementState)
    {
        _elementState = elementState ?? throw new ArgumentNullException(nameof(elementState));
    }

    public override void RefreshElement(Element element)
    {
        _elementState.RefreshElement(element);
    }

    internal BaseElementState Defreeze()
    {
        return _elementState;
    }
}
