/*
 * Shared helper for processors that open projects stored in another format. It walks the
 * deserialized elements one at a time and advances the progress host by one for each element. For
 * each element it awaits the initialization tasks the element service returns before moving on to
 * the next one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Owen.General;
using Owen.General.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories.ElementBuilders;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    /// <summary>
    /// Процессор открытия проекта другого формата
    /// </summary>
    public abstract class BaseOpenDifferentProjectCommandProcessor
    {
        protected static async Task InitializeElements(IEnumerable<Element> elements, IProgressHost<int> progressHost, IInitializeElementService initializeElement)
        {
            var tf = new TaskFactory(TaskScheduler.Default);
            foreach (Element node in elements)
            {
                // Progress advances before the task check, so elements that need no initialization
                // still count toward MaxValue.
                progressHost.Report(progressHost.Value + 1);
                var tasks = initializeElement.InitializeDeserializedElement(node).ToArray();

                if (tasks.Length == 0)
                {
                    continue;
                }

                try
                {
                    await tf.WhenAll(tasks).WithAggregatedExceptions();
                }
                catch (System.AggregateException ex)
                {
                    // Handle rethrows an AggregateException holding every inner exception that is
                    // not a ChildPropertyMacroException. Those are swallowed for this element,
                    // while any other failure ends the loop and propagates.
                    ex.Flatten().Handle(item => item is ChildPropertyMacroException);
                }
            }
        }
    }
}
