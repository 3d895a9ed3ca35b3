/*
 * Lets the user draw a connector between ports on the scheme. It builds a feedback-style connector
 * when the view's feedback tool is enabled and a regular one otherwise. While no connection is
 * ready, mouse-down and Ctrl key-down add bend points to the preview. On a left-button release the
 * preview's points are deduplicated into _points, which CreateElement reads when the base tool
 * builds the final element inside a "Create connector" history transaction. After that, every
 * feedback tool on the document's drawing views is stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.History;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
	public class NMyCreateConnectorTool : BaseCreateConnectorTool
	{
		private readonly IStatusBarOwner _mainForm;

		/// <summary>
		/// Filled on each left-button release before base.ProcessMouseUp runs, so CreateElement
		/// sees the final route; it is null until the first such release.
		/// </summary>
		private List<NPointF> _points;
		
		public NMyCreateConnectorTool(IStatusBarOwner mainForm)
			: base()
		{
			_mainForm = mainForm;
			// The new connector is not selected after creation, and Escape aborts drawing.
			SelectNewElement = false;
			AbortKey = Keys.Escape;
		}
		
		internal void HighlightPort(NPointPort port)
		{
			// Passes null as the second argument, so only the given port is highlighted.
			HighlightPorts(port, null);
		}
	
		public override void Activate()
		{
			base.Activate();
			_mainForm.SetStatusMessage(Resources.String648);
		}
		
		public override void Deactivate()
		{
			base.Deactivate();
			_mainForm.ResetStatusMessage();
		}

		/// <summary>
		/// Used both for the preview and for the final element, which the preview flag tells apart.
		/// Labels are stripped, the connector can't be moved except for its labels, and routing
		/// ignores obstacles.
		/// </summary>
		protected sealed override INDiagramElement CreateElement(bool preview)
		{
			DrawingView drawingView = View as DrawingView;
			NRoutableConnector result;
			if (drawingView != null && drawingView.FeedbackTool.Enabled)
			{
				result = FeedBackConnector.Factory.Create(
					_points,
					fromPort,
					toPort,
					preview);
			}
			else
			{
				result = Connector.Factory.Create(
					_points,
					fromPort,
					toPort,
					preview);
			}
			result.Labels.RemoveAllChildren();
			result.Protection = new NAbilities(AbilitiesMask.NonMoveable | AbilitiesMask.LabelsMoveable);
			result.RouteObstacleType = RouteObstacleType.None;
			return result;
		}

		public override bool ProcessMouseDown(MouseEventArgs e)
		{
			// Bend points are added only while the tool is still drawing, not once it is ready to
			// connect.
			if (IsActive && !this.isReadyConnect)
				AddIntermediatePoints(Preview as NRoutableConnector);
			
			return base.ProcessMouseDown(e);
		}

		public sealed override bool ProcessMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// A left release is swallowed (returns false) unless the tool is active and ready
				// to connect.
				if (!IsActive || !isReadyConnect)
					return false;

				// собираем точки и очищаем от повторений
				var routableConnector = Preview as NRoutableConnector;
				if (routableConnector != null)
				{
					// Distinct drops every repeated point, including the doubled end points from
					// AddIntermediatePoints, so A,B,B,C becomes A,B,C.
					_points = routableConnector.Points.Distinct().ToList();

					// у двухточечного соединения надо делать 2 наложенные точки в середине
					if (_points.Count == 2)
					{
						// For endpoints (0,0) and (10,0) the list becomes
						// (0,0),(5,0),(5,0),(10,0).
						var line = new NLinePath(_points[0], _points[1]);
						_points.Insert(1, line.Center);
						_points.Insert(2, line.Center);
					}
				}

				var document = Document as DrawingDocument;
				var inflater = document.GetServiceOfType(typeof(HistoryManager)) as HistoryManager;
				// The history service is required here, and the check runs before any transaction
				// is started.
				if (inflater == null)
				{
					throw new InvalidOperationException(string.Format(Owen.ExternalInterfaces.Properties.Resources.ServiceNotFound, typeof(HistoryManager).Name));
				}
				// Started before base.ProcessMouseUp so the connector creation falls inside this
				// group action.
				inflater.StartTransaction(new GroupAction("Create connector", Document));

				var result = base.ProcessMouseUp(e);

				var feedBackEnabledViews = from view in document.Views.OfType<DrawingView>()
										   where view.FeedbackTool.Enabled
										   select view;
				// Every view with feedback enabled is stopped, not only the current one.
				foreach (var view in feedBackEnabledViews)
				{
					view.FeedbackTool.Stop();
				}
				return result;
			}

			// Other buttons go straight to the base tool.
			return base.ProcessMouseUp(e);
		}

		public override bool ProcessKeyDown(KeyEventArgs e)
		{
			if (e.KeyData.HasFlag(Keys.Control) && IsActive && !this.isReadyConnect)
				AddIntermediatePoints(Preview as NRoutableConnector);
			return base.ProcessKeyDown(e);
		}

		private void AddIntermediatePoints(NPolyPathShape connector)
		{
			// Skipped when there is no preview, when both ends sit on the same shape, or when the
			// preview is shorter than 2.5 units.
			if (connector == null || GetFromShape() == GetToShape() || Math.Abs(connector.Length) < 2.5f)
				return;

			// Appends the current end point twice, fixing a corner there; the repeats are removed
			// by Distinct on release.
			connector.AddPoint(connector.EndPoint);
			connector.AddPoint(connector.EndPoint);
		}
	}
}
