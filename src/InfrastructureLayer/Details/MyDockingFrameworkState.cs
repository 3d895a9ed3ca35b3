/*
 * Saves and restores the docking layout of an NDockManager as indented JSON, with
 * DockManagerStoreModel as the stored shape and DockZoneConverter handling dock zones. In both
 * directions, reflection sets the manager's private field l111IIl1 to this state object, and a
 * finally block resets it to null. Loading also sets the private field lI1l1IIl1I to true for the
 * duration and back to false afterwards. After a successful load the tab strip and the manager are
 * refreshed, the form is reactivated, and StateLoaded is raised.
 */
#region Using Directives

using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Nevron.UI.WinForm;
using Nevron.UI.WinForm.Docking;
using System.Text.Json;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels;
using Nevron;

#endregion

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    public class MyDockingFrameworkState : NDockingFrameworkState
    {
        #region Fields

        private readonly NDockManager _manager;
        private readonly JsonSerializerOptions _options;

        #endregion

        #region Constructors

        public MyDockingFrameworkState(NDockManager manager)
            : base(manager)
        {
            _manager = manager ?? throw new ArgumentNullException(nameof(manager));
            _options = new JsonSerializerOptions
            {
                WriteIndented = true,    
                Converters = { new DockZoneConverter() }
            };

        }

        #endregion

        #region Methods

        protected override bool SaveCore(Stream stream)
        {
            // Without a hosting form nothing is written and false is returned, so StateSaved is
            // not raised.
            if (_manager.Form == null)
                return false;

            // If the field is missing, InvalidOperationException is thrown before the manager is
            // changed.
            var field = typeof(NDockManager).GetField("l111IIl1", BindingFlags.Instance | BindingFlags.NonPublic) ?? throw new InvalidOperationException();
            try
            {
                // The field stays set only while the serialization data is gathered and its
                // references are updated. The finally block clears it even if serialization fails.
                field.SetValue(_manager, this);
                var dockManagerData = (NDockManagerData)_manager.GetSerializationData();
                (dockManagerData as INReferenceHolder)?.UpdateReferences(_manager);

                var result = JsonSerializer.Serialize(DockManagerStoreModel.From(dockManagerData), _options);
                // AutoFlush pushes the JSON into the stream right away. The writer is not
                // disposed, so the caller's stream stays open.
                new StreamWriter(stream) { AutoFlush = true }.Write(result);
            }
            finally
            {
                field.SetValue(_manager, null);
            }
            OnStateSaved(EventArgs.Empty);
            return true;
        }

        protected override bool LoadCore(Stream stream)
        {
            var stateField = typeof(NDockManager).GetField("l111IIl1", BindingFlags.Instance | BindingFlags.NonPublic) ?? throw new InvalidOperationException();
            var loadingField = typeof(NDockManager).GetField("lI1l1IIl1I", BindingFlags.Instance | BindingFlags.NonPublic) ?? throw new InvalidOperationException();

            var curCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // The JSON is deserialized and converted before either private field is set, so
                // input that cannot be read fails before the manager's fields change.
                var dockManagerData = JsonSerializer.Deserialize<DockManagerStoreModel>(new StreamReader(stream).ReadToEnd(),_options)
                    .CreateDockManagerData() ?? throw new InvalidOperationException();
                
                stateField.SetValue(_manager, this);
                loadingField.SetValue(_manager, true);

                (dockManagerData as INReferenceHolder)?.UpdateReferences(_manager);
                dockManagerData.LoadData();
            }
            catch (Exception)
            {
                // Any failure while reading or applying the layout returns false. The finally
                // block still resets both fields, and the refresh steps below are skipped.
                return false;
            }
            finally
            {
                stateField.SetValue(_manager, null);
                loadingField.SetValue(_manager, false);
            }

            UpdateTabstrip();
            _manager.NotifyTotalUpdate();

            Cursor.Current = curCursor;
            _manager.Form.NCActivate(true);
            OnStateLoaded(EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Reads the manager's private field l11I1III1I and takes the non-public DocumentView
        /// property declared on lII1I111I. It then asks that NDocumentView to update its tab strip.
        /// A missing member or a null view throws InvalidOperationException.
        /// </summary>
        private void UpdateTabstrip()
        {
            var documentViewOwnerType = typeof(lII1I111I);
            var documentViewProperty = documentViewOwnerType.GetProperty("DocumentView", BindingFlags.Instance | BindingFlags.NonPublic) ?? throw new InvalidOperationException();

            var documentViewOwnerField = typeof(NDockManager).GetField("l11I1III1I", BindingFlags.Instance | BindingFlags.NonPublic) ?? throw new InvalidOperationException();
            var getValue = documentViewOwnerField.GetValue(_manager);
            var documentView = documentViewProperty.GetValue(getValue, null) as NDocumentView;
            var dockingPanelContainer = documentView ?? throw new InvalidOperationException();
            dockingPanelContainer.NotifyTabStripUpdate();
        }

        #endregion
    }
}
