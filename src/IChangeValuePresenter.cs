/*
 * Presenter for a value-editing dialog: it takes text and a target type, and exposes the result.
 */
using System;

namespace ProgramRelayFBD
{
    public interface IChangeValuePresenter
    {
        string Title { get; }
        string TextInput { get; }
        object Result { get; }
        void Aply(string textValue, Type typeValue);
    }
}
