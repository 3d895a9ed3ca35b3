using Nevron.Dom;
using System.Drawing;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD;

/// <summary>
/// Library diagram document and an infrastructure for Master (Folder) tree structures
/// </summary>
public class FolderLibraryDocument : LibraryDocumentBase {
  /// <summary>
  /// Initializes a new instance of the <see cref="FolderLibraryDocument" /> class.
  /// </summary>
  public FolderLibraryDocument() {
    // Every library element is filed under a folder below this root, never directly in the
    // document.
    _rootFolder = new FolderMaster();
    _currentFolder = _rootFolder;
    _zeroBitmap16 = new Bitmap(16, 16);
    _zeroBitmap32 = new Bitmap(32, 32);
    _zeroBitmap48 = new Bitmap(48, 48);

    // The folder icon is rendered at three sizes for icon, thumbnail and list views; each Icon is
    // disposed once its bitmap copy exists.
    using (var icon32 = new Icon(Resources.folder, new Size(32, 32)))
      _folderImage32 = icon32.ToBitmap();

    using (var icon64 = new Icon(Resources.folder, new Size(64, 64)))
      _folderImage64 = icon64.ToBitmap();

    using (var icon16 = new Icon(Resources.folder, new Size(16, 16)))
      _folderImage16 = icon16.ToBitmap();

    // Every folder subscribes to this handler, so a master added to any folder reaches the
    // document only while that folder is the one shown.
    _rootFolder.ElementAdded += OnFolderElementAdded;
    }

  /// <summary>
  /// The sender is the folder that received the element; additions to hidden folders are ignored
  /// here.
  /// </summary>
  private void OnFolderElementAdded(object o, NMaster master) {
    if (_currentFolder != o) {
      return;
      }
    // The base call bypasses the override, which would otherwise file the master into a folder
    // again.
    base.AddChild(master);
    }

  /// <summary>
  /// Adds the master to library.
  /// </summary>
  /// <param name="node">The node.</param>
  public override void AddChild(INNode node) {
    AddMasterToLibrary(node as NMaster);
    }

  private void AddMasterToLibrary(NMaster master) {
    // Masters without children are ignored because their first child carries the group name.
    if (master == null || master.ChildrenCount(null) <= 0) {
      return;
      }
    var libraryElement = master.GetChildAt(0) as ILibraryElement;
    if (libraryElement == null) {
      return;
      }
    string groupdName = libraryElement.GroupName;
    // Folders are matched by name across the whole tree, so two groups with equal names share one
    // folder.
    var folder = GetAllFolders(_rootFolder).FirstOrDefault(item => string.Equals(item.Name, groupdName, StringComparison.CurrentCulture));
    if (folder == null) {
      folder = new FolderMaster {
        IconImage = _folderImage32,
        ThumbnailImage = _folderImage64,
        ListImage = _folderImage16,
        Name = libraryElement.GroupName,
        Prompt = " ",
        MeasurementUnit = NGraphicsUnit.Millimeter
        };
      _rootFolder.AddChildElement(folder);
      // New folders open on double click and forward their additions like the root does.
      folder.DoubleClick += OnFolderDoubleClick;
      folder.ElementAdded += OnFolderElementAdded;
      
      }
    // A master already in its folder is not added twice.
    if (folder.GetChildElements().Any(item => item == master) == false) {
      folder.AddChildElement(master);
      } 
    }

  private void OnFolderDoubleClick(object sender, EventArgs eventArgs) {
    // The back entry remembers the folder shown before, and its blank images keep it iconless in
    // every view.
    var previousFolder = new PreviousFolder(_currentFolder)
      {
        IconImage = _zeroBitmap32,
        ListImage = _zeroBitmap16,
        ThumbnailImage = _zeroBitmap48,
        MeasurementUnit = NGraphicsUnit.Millimeter,
        Name = ". . .",
        Prompt = " "
        };
    // Going back shows the folder that was current when this entry was created, not the parent of
    // the opened folder.
    previousFolder.DoubleClick += (_, _) => {
      var parent = previousFolder.Parent;
      FillDocument(parent.GetChildElements());
      _currentFolder = parent;
      };
    var element = (BaseMasterElement)sender;
    FillDocument(new[] { previousFolder }.Concat(element.GetChildElements()));
    // The current folder is set after filling, because additions during filling go through the
    // base call and need no forwarding.
    _currentFolder = element;
    }

  private void FillDocument(IEnumerable<NMaster> elements) {
    BeginUpdate();
    // Event sinks are paused only around the removal, so the shown masters are removed without
    // removal events while the added ones still raise theirs.
    EventSinkService.Pause();
    RemoveAllChildren();
    EventSinkService.Resume();
    foreach (var master in elements) {
      base.AddChild(master);
      }
    EndUpdate();
    }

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
  /// Looks through the masters of every folder, not only the shown ones.
  /// </summary>
  internal override NMaster FindMaster(Predicate<NMaster> action) {
    return GetAllFolders(_rootFolder)
      .SelectMany(item => item.GetChildElements())
      .FirstOrDefault(master => action(master));
    }

  /// <summary>
  /// Iterates all the folders in this library tree
  /// </summary>
  /// <param name="rootFolder">Root folder to begin iteration</param>
  /// <returns>collection of all the folders in library element tree</returns>
  private static IEnumerable<FolderMaster> GetAllFolders(FolderMaster rootFolder) {
    if (rootFolder == null) {
      yield break;
      }
    yield return rootFolder;
    // Depth first, a folder is returned before its subfolders.
    foreach (var setItem in rootFolder.GetChildElements().OfType<FolderMaster>().SelectMany(GetAllFolders)) {
      yield return setItem;
      }
    }

  /// <summary>
  /// Releases the unmanaged resources used by the <see cref="T:Nevron.Diagram.NLibraryDocument" /> and optionally
  /// releases the managed resources.
  /// </summary>
  /// <param name="disposing">
  /// true to release both managed and unmanaged resources; false to release only unmanaged
  /// resources.
  /// </param>
  protected override void Dispose(bool disposing) {
    // Only bitmaps created here are disposed; the base document releases the rest.
    if (disposing) {
      _folderImage64.Dispose();
      _folderImage16.Dispose();
      _folderImage32.Dispose();
      _zeroBitmap16.Dispose();
      _zeroBitmap32.Dispose();
      _zeroBitmap48.Dispose();
      }
    base.Dispose(disposing);
    }

  /// <summary>
  /// Removes the child from folder and root
  /// </summary>
  /// <param name="node">The node to remove.</param>
  public override void RemoveChild(INNode node) {
    if (CanRemoveChild(node) == false) {
      return;
      }
    // Removal stops when a removing handler cancels it.
    if (EventSinkService.FireNodeRemoving(this, node) == false) {
      return;
      }
    base.RemoveChild(node);
    // The node is also taken out of the shown folder so it does not reappear on the next visit.
    _currentFolder.RemoveChild(node);
  }
  private readonly FolderMaster _rootFolder;
  private BaseMasterElement _currentFolder;
  private readonly Bitmap _folderImage32;
  private readonly Bitmap _folderImage64;
  private readonly Bitmap _folderImage16;
  private readonly Bitmap _zeroBitmap16;
  private readonly Bitmap _zeroBitmap32;
  private readonly Bitmap _zeroBitmap48;
  }
