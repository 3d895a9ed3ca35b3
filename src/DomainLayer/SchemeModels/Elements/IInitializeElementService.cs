using ProgramRelayFBD.Macroes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public interface IInitializeElementService
    {
        /// <summary>
        /// Creates macro by getting a macro in the repository by given UId.
        /// Used AddChildAndInitialize method for initialize process.
        /// Used for both macro settings (with validation) and library (without validation) .
        /// </summary>
        Task<Macro> CreateMacroInstanceWithChildren(Guid macroUId, Element owner = null);        

        /// <summary>
        /// Returns one task per deferred initialization; callers await them all before using the
        /// element.
        /// </summary>
        IEnumerable<Task> InitializeDeserializedElement(Element element);

        /// <summary>
        /// Exists means that new instance of macro can be created by given UId.
        /// </summary>        
        bool ExistMacro(Guid macroUId);

    }
}
