/*
 * Do-nothing IProgressPresenter for callers that need a progress target but display nothing.
 * Report and Reset ignore their arguments and Value is always zero. Text, MaxValue and
 * IsMarqueStyle just store whatever is assigned.
 */
using Owen.General.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    /// <summary>
    /// Пустой презентер. Заглушка
    /// </summary>
    public sealed class EmptyProgressPresenter : IProgressPresenter
    {
        /// <inheritdoc />
        public void Report(int value)
        {
        }

        /// <inheritdoc />
        public int Value
        {
            get { return 0; }
        }

        /// <inheritdoc />
        public void Reset(string text, int maxValue)
        {
        }

        /// <inheritdoc />
        public string Text { get; set; }
        /// <inheritdoc />
        public int MaxValue { get; set; }
        /// <inheritdoc />
        public bool IsMarqueStyle { get; set; }
    }
}
