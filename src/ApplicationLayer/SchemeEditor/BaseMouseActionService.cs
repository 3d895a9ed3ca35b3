/*
 * Base for mouse action services; gives them a helper that copies an element style and makes sure
 * it has an interactivity style.
 */
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
	public abstract class BaseMouseActionService
	{
		protected static NStyle CloneElementStyle(NStyle source)
		{
			// The copy always gets a non-null interactivity style, so callers can set its
			// properties without checking.
			var result = (NStyle) source.Clone();

			if (result.InteractivityStyle == null)
			{
				result.InteractivityStyle = new NInteractivityStyle();
			}
			return result;
		}
	}
}
