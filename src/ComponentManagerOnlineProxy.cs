using System.Threading;
using Owen.ExternalInterfaces;
using Owen.Updater;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD;

/// <summary>
/// Represents a caching mechanism for component manager in online profile
/// </summary>
public sealed class ComponentManagerOnlineProxy : IDisposable {
  /// <summary>
  /// Initializes a new instance of the <see cref="ComponentManagerOnlineProxy"/> class.
  /// </summary>
  public ComponentManagerOnlineProxy() {
    _proxyFileNames = new Dictionary<string, string>();
    _localFileNames = new List<string>();
    }

  /// <summary>
  /// Returns a cached local copy when present, else downloads into a temp file; the callback always
  /// runs through the given context.
  /// </summary>
  internal async Task GetLocalFileName(string path, string fileName, Action<string> callback, Action<Exception> callbackError, SynchronizationContext context) {
    if (_disposed) {
      throw new ObjectDisposedException(nameof(ComponentManagerOnlineProxy), Resources.ComponentManagerOnlineProxyDisposed);
      }
    // The two catalogues share a file name, so a file is cached under its address as well.
    string key = Path.Combine(path, fileName);
    if (_proxyFileNames.TryGetValue(key, out var localFileName)) {
      // Move to the end marks the entry as most recently used; the front is the first to be
      // evicted.
      int indexOf = _localFileNames.IndexOf(localFileName);
      string item = _localFileNames[indexOf];
      _localFileNames.RemoveAt(indexOf);
      _localFileNames.Add(item);
      context.Post(_ => callback(localFileName), null);
      return;
      }
    try {
      await using var source = await LoaderOfUpdates.OpenFileAsync(path, fileName);
      // Name chosen before the copy so the catch block can delete a partial file.
      localFileName = GenerateTempFileName();
      using var memoryStream = new MemoryStream();
      await source.CopyToAsync(memoryStream);
      await Task.Run(() => File.WriteAllBytes(localFileName, memoryStream.ToArray()));
      // Cache maps are updated on the context thread, guarding against a parallel download of the
      // same file adding a duplicate key.
      context.Post(_ => {
        if (_proxyFileNames.ContainsKey(key) == false) {
          _proxyFileNames.Add(key, localFileName);
          }
        if (_localFileNames.IndexOf(localFileName) < 0) {
          _localFileNames.Add(localFileName);
          }
        callback(localFileName);
        }, null);
      }
    catch (Exception exception) {
      if (string.IsNullOrEmpty(localFileName) == false) {
        File.Delete(localFileName);
        }
      // A failed download reaches the caller through the error callback, in the given context.
      context.Post(_ => callbackError(exception), null);
      }
    }

  /// <summary>
  /// When the temp folder is full, evicts the least recently used cached file and retries once;
  /// with an empty cache the error is rethrown.
  /// </summary>
  private string GenerateTempFileName() {
    try {
      return Path.GetTempFileName();
      }
    catch (IOException) {
      if (_localFileNames.Count == 0) {
        throw;
        }
      }
    string name = _localFileNames[0];
    File.Delete(name);
    _localFileNames.RemoveAt(0);
    var keyValuePair = _proxyFileNames.FirstOrDefault(item => string.Equals(item.Value, name, StringComparison.InvariantCultureIgnoreCase));
    _proxyFileNames.Remove(keyValuePair.Key);
    // repeatedly trying to obtain a file name
    return Path.GetTempFileName();
    }

  #region IDisposable implementation

  /// <summary>
  /// Method for release allocated unmanaged resources
  /// </summary>
  public void Dispose() {
    // is already disposed
    if (_disposed) {
      return;
      }
    // deleting the cached temporary copied libraries
    foreach (string fileName in _localFileNames) {
      File.Delete(fileName);
      }
    _disposed = true;
    }
  #endregion

  private readonly Dictionary<string, string> _proxyFileNames;
  private readonly List<string> _localFileNames;
  private bool _disposed;
  }
