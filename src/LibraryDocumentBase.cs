using Nevron.Diagram;

namespace ProgramRelayFBD;

/// <summary>
/// Represents basic library object
/// </summary>
public abstract class LibraryDocumentBase : NLibraryDocument {
  /// <summary>
  /// Returns the first master accepted by the predicate, or null when none matches.
  /// </summary>
  internal abstract NMaster FindMaster(Predicate<NMaster> action);
  }
