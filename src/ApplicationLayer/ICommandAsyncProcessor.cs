using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Асинхронный процессор обработки комманд
/// </summary>
public interface ICommandAsyncEnumeratorProcessor<in TCommand, out TResult> {
	/// <summary>
	/// The results are an async stream, so the handler runs lazily as the caller enumerates.
	/// Cancellation reaches it only through the token.
	/// </summary>
	IAsyncEnumerable<TResult> Handle(TCommand command, CancellationToken token = default);
}

/// <summary>
/// Асинхронный процессор обработки комманд
/// </summary>
public interface ICommandAsyncProcessor<in TCommand> {
	/// <summary>
	/// If no token is passed, the default token is used and the command cannot be cancelled.
	/// </summary>
	Task Handle(TCommand command, CancellationToken token = default);
}

/// <summary>
/// Асинхронный процессор обработки комманд
/// </summary>
public interface ICommandAsyncProcessor<in TCommand, TResult> {
	/// <summary>
	/// Same rule: without a token the returned task cannot be cancelled from outside.
	/// </summary>
	Task<TResult> Handle(TCommand command, CancellationToken token = default);
}
