namespace ProgramRelayFBD.MVP
{
    /// <summary>
    /// Base of the presenters that drive one view.
    /// </summary>
    public abstract class BasePresenter<TView>
    {
        protected readonly TView _view;

        protected BasePresenter(TView view)
        {
            _view = view;
        }

        public TView View => _view;
    }
}
