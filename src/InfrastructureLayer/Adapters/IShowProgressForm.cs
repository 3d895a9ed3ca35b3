/*
 * Shows a titled progress form bound to a ProgressViewModel while work runs. Overloads accept a
 * synchronous action, an async function, or an async function that returns a result.
 */
using ProgramRelayFBD.Presenters;
using System;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IShowProgressForm
    {
        /// <summary>
        /// Успешное выполнение - результат выполнения Ok, в других случаях Abort        
        /// </summary>       
        void Show(ProgressViewModel progressViewModel, string title, Action action);
        Task Show(ProgressViewModel progressViewModel, string title, Func<Task> func);
        Task<TResult> Show<TResult>(ProgressViewModel progressViewModel, string title, Func<Task<TResult>> func);
    }
}
