using System;
using Owen.Compiling;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer
{
    /// <summary>
    /// Compiler state that builds each element straight away; the start and finish handlers do
    /// nothing.
    /// </summary>
    public class DefaultCompilerState: ICompilerState, ISynchronizationContext
    {
        /// <summary>
        /// Обработчик события StartBuilding.
        /// </summary>
        public void HandleStartBuilding()
        { }

        /// <summary>
        /// Обработчик события BuildElement.
        /// </summary>
        /// <param name="element">Компилируемый элемент.</param>
        /// <param name="program">Готовая ПЛК-программа.</param>
        /// <param name="containerErrors">Контейнер ошибок компиляции.</param>
        public void HandleBuildElement(IBuildingElement element, ProgramCode program, ICompiler containerErrors)
        {
            // Passes itself as the synchronization context, so any work posted back by the element
            // goes to Post.
            element.Build(program, containerErrors, this);
        }

        /// <summary>
        /// Обработчик события FinishBuilding.
        /// </summary>
        public void HandleFinishBuilding()
        { }

        /// <summary>
        /// Posted actions are discarded and never run.
        /// </summary>
        public void Post(Action action)
        {
        }
    }
}
