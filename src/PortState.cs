/*
 * Holds the load, store and temporary variables of one port. Each can be assigned once: a second
 * assignment throws InvalidOperationException, and null throws ArgumentNullException. Callers must
 * check for null before setting.
 */
namespace ProgramRelayFBD;

internal sealed class PortState {
  public ElementVariable TemporaryVariable {
    get => temporaryVariable;
    set {
      if (temporaryVariable != null)
        throw new InvalidOperationException();
      temporaryVariable = value ?? throw new ArgumentNullException(nameof(value));
      }
  }

  public ElementVariable LoadingVariable {
    get => loadingVariable;
    set {
      if (loadingVariable != null)
        throw new InvalidOperationException();

      loadingVariable = value ?? throw new ArgumentNullException(nameof(value));
      }
  }

  public ElementVariable StoreVariable {
    get => storeVariable;
    set {
      if (storeVariable != null)
        throw new InvalidOperationException();

      storeVariable = value ?? throw new ArgumentNullException(nameof(value));
      }
  }

  private ElementVariable loadingVariable;
  private ElementVariable temporaryVariable;
  private ElementVariable storeVariable;
  }
