using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Values the whole program shares: where it keeps its settings and add-ons, its version, the colours and styles of
    /// the diagram, and small formatting helpers.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>The registry key of the user's settings.</summary>
        internal const string KeyUserData = @"HKEY_CURRENT_USER\Software\" + nameof(ProgramRelayFBD);

        /// <summary>The version of the program.</summary>
        internal static Version ApplicationVersion { get; } = typeof(NativeMethods).Assembly.GetName().Version;

        /// <summary>The folder of the installed add-ons: AddOn in the shared data folder of this version (major.minor).</summary>
        internal static string AddOnDirectoryFullPath =>
            Path.Combine(Brand.Current.CommonApplicationDataPath, ApplicationVersion.ToString(2), "AddOn");

        internal static readonly Color backgroundDefault = Color.White;
        internal static readonly Color backgroundSimulator = Color.FromArgb(240, 248, 255);
        internal static readonly Color backgroundColorDefault = Color.FromArgb(255, 255, 225);

        /// <summary>Colours of the lines of integer, float and text-converted values.</summary>
        internal static readonly Color ColorLong = Color.Blue;
        internal static readonly Color ColorFloat = Color.DarkOrange;
        internal static readonly Color ColorPointToString = Color.DarkViolet;
        private static readonly Color ColorBool = Color.Black;

        internal static readonly NStrokeStyle StrokeEmpty = new NStrokeStyle(0f, Color.Transparent);
        internal static readonly NStrokeStyle StyleHighlight = new NStrokeStyle(2f, Color.DodgerBlue);
        internal static readonly NStrokeStyle StyleRed = new NStrokeStyle(2f, Color.Red);
        internal static readonly NStrokeStyle WarningStrokeStyle = new NStrokeStyle(1f, Color.Orange);
        internal static readonly NStrokeStyle WarningSelectionStrokeStyle = new NStrokeStyle(2f, Color.Orange);
        internal static readonly NStrokeStyle ErrorStrokeStyle = new NStrokeStyle(1f, Color.Red);
        internal static readonly NStrokeStyle ErrorSelectionStrokeStyle = new NStrokeStyle(2f, Color.Red);

        internal static readonly NFillStyle SelectionFillStyle = new NColorFillStyle(Color.FromArgb(220, 235, 255));
        internal static readonly NFillStyle ErrorFillStyle = new NColorFillStyle(Color.FromArgb(255, 225, 225));
        internal static readonly NFillStyle ErrorSelectionFillStyle = new NColorFillStyle(Color.FromArgb(255, 200, 200));

        internal static readonly NInteractivityStyle InteractivityEmptyStyle = new NInteractivityStyle();

        /// <summary>The colour of a line that carries a value of the type.</summary>
        internal static Color GetColorFromVariableType(VariableType variableType)
        {
            switch (variableType)
            {
                case VariableType.Float:
                    return ColorFloat;
                case VariableType.Int:
                case VariableType.Dword:
                case VariableType.Bit32INT:
                case VariableType.Dint:
                case VariableType.UnsignedInteger:
                case VariableType.U32:
                case VariableType.Byte:
                    return ColorLong;
                case VariableType.String:
                    return ColorPointToString;
                default:
                    return ColorBool;
            }
        }

        /// <summary>A float as the diagram shows it: up to six decimals, no trailing zeros.</summary>
        internal static string FormatFloat(float value) => value.ToString("0.######", CultureInfo.CurrentCulture);

        /// <summary>Makes the description area under a property grid tall enough for the given number of lines.</summary>
        internal static void ResizeDescriptionArea(PropertyGrid grid, int lines)
        {
            foreach (Control control in grid.Controls)
            {
                if (control.GetType().Name != "DocComment")
                {
                    continue;
                }
                var height = (lines + 1) * grid.Font.Height;
                control.GetType().GetProperty("Lines", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.SetValue(control, lines, null);
                control.Height = height;
                control.GetType().BaseType?.GetField("userSized", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(control, true);
            }
        }
    }
}
