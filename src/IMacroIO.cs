/*
 * Links a macro IO element to its document layer and parent element id.
 */
using Nevron.Dom;
using System;

namespace ProgramRelayFBD
{
    public interface IMacroIO
    {
        INElementContainer DocumentLayer { get; set; }
        Guid UniqueIdParentElement { get; set; }
    }
}
