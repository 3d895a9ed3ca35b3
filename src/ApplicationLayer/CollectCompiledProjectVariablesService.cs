/*
 * Runs a compile into a memory stream whose output is discarded, only to gather the variables the
 * project uses. The repository is emptied first. For each element the compiler reports, its
 * non-virtual variables are filtered by the belonging specification and stored. While compiling,
 * out-of-memory and incompatible-device domain events are handled by throwing CompilerException.
 * Both handler registrations are released when the using block ends.
 */
using Nevron.Diagram;
using Nevron.Dom;
using Owen.Compiling;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Events;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Events;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer
{
	internal sealed class CollectCompiledProjectVariablesService
	{
		public async Task<ProgramItem> Collect(DomainLayer.Compilers.BaseCompiler compiler, DomainLayer.IVariableInfoRepository variableInfoRepository, ISpecification<BaseVariableInfo> belongingSpecification, CancellationToken token)
		{
			variableInfoRepository.Clear();
			using (DomainEvents.RegisterHandler<OutOfMemoryEvent>(ev => throw new CompilerException(ev.Message, ClassError.DeviceGodError))
				.Union(DomainEvents.RegisterHandler<ElementNotCompatibleWithDeviceEvent>(ev => throw new CompilerException(ev.Message, new Element[] { ev.Element }))))
			{
				using var memory = new MemoryStream();
				var extractService = new ExtractFromElementService();
				return await compiler.RunAsync(memory, true, element =>
				{
					var allVariables = extractService.GetNonVirtualVariables(element as IVariableDescriptorContainer);
					foreach (var varOfCurrentProject in allVariables.Where(belongingSpecification.IsSatisfied))
					{
						// The unique id check stores a variable shared by several elements only
						// once.
						if (variableInfoRepository.GetByUniqueId(varOfCurrentProject.UniqueId) == null)
							variableInfoRepository.Add(varOfCurrentProject);
					}
				}, token).WithAggregatedExceptions();
			}
		}
	}
}
