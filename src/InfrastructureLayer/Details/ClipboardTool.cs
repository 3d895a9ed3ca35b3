/*
 * Stores and reads a DrawingDataObject on the Windows Forms clipboard under one format name taken
 * from the external resources. GetDataFromClipboard checks twice before returning: first that the
 * format is present, then that the stored object really is a DrawingDataObject. If either check
 * fails it throws InvalidOperationException with the same localized message.
 */
using System;
using System.Windows.Forms;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.Properties;
using ExternalResources = Owen.ExternalInterfaces.Properties.Resources;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    public class ClipboardTool : IClipboardTool
    {
        #region Implementation of IClipboardTool

        public void SetDataToClipboard(DrawingDataObject dataObject)
        {
            Clipboard.SetData(ExternalResources.DrawingDataObject, dataObject);
        }

        public DrawingDataObject GetDataFromClipboard()
        {
            if (!ContainsData())
            {
                throw new InvalidOperationException(string.Format(Resources.NullPasteObject, Brand.Current.AppTitle));
            }

            var result = Clipboard.GetData(ExternalResources.DrawingDataObject) as DrawingDataObject;
            // The format can be present while holding an object of another type; the `as` cast
            // then yields null and the same error as a missing format is raised.
            if (result == null)
            {
                throw new InvalidOperationException(string.Format(Resources.NullPasteObject, Brand.Current.AppTitle));
            }

            return result;
        }

        public void Clear()
        {
            Clipboard.Clear();
        }

        public bool ContainsData()
        {
            return Clipboard.ContainsData(ExternalResources.DrawingDataObject);
        }

        #endregion
    }
}
