using Nevron.Diagram;
using Nevron.Dom;

namespace ProgramRelayFBD;

/// <summary>
/// Диаграммный документ, адаптированный для работы с библиотекой, реализованной в xml-файле типа Master.
/// </summary>
[Serializable]
public class MyLibraryDocument : LibraryDocumentBase {
  /// <summary>
  /// Inserting is not supported. Always throws Not-Supported exception
  /// </summary>
  /// <param name="index"></param>
  /// <param name="node"></param>
  /// <exception cref="NotSupportedException"></exception>
  public override void InsertChild(int index, INNode node) {
    throw new NotSupportedException();
  }

  /// <summary>
  /// Searches only the masters directly under this document; any node that is not an NMaster makes
  /// the cast throw.
  /// </summary>
  internal override NMaster FindMaster(Predicate<NMaster> action) {
    return Children(null).Cast<NMaster>()
      .FirstOrDefault(master => action(master));
    }
  }
