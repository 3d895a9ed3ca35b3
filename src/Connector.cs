/*
 * Defines a diagram connector that joins port connections. It delegates selection visuals to a
 * swappable state object and repairs older saved connectors when they are loaded. A shared, lazily
 * created factory is exposed through Factory. A nested style type gives the connector a stroke
 * that falls back to a per-style default when none is set.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.States;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Helper.Correctors;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
	[Serializable]
	public class Connector : NRoutableConnector, ISelectionStyleableElement
	{
		#region Constructors // (3)

		internal Connector(RoutableConnectorType type, RerouteAutomatically reroute)
			: base(type, reroute)
		{
		}

		public Connector(RoutableConnectorType type, NPointF[] points)
			: base(type, points)
		{
		}

		public Connector()
		{
		}

		#endregion Constructors

		#region Fields // (2)

		/// <summary>
		/// Backing field for Factory, created on first access and then shared by every connector.
		/// </summary>
		[NonSerialized]
		private static ConnectorFactory _factory;

		[Serializable]
		public class NMyStyle : NStyle
		{
			private NStrokeStyle _defaultStrokeStyle;

			public NMyStyle()
			{
				_defaultStrokeStyle = null;
			}

			public NMyStyle(NStyle source)
				: base(source)
			{
				_defaultStrokeStyle = null;
			}

			#region Properties // (2)

			/// <summary>
			/// Created lazily on first read as a clone of NativeMethods.StrokeEmpty, so each style
			/// holds its own default stroke object.
			/// </summary>
			public NStrokeStyle DefaultStrokeStyle
			{
				get
				{
					return _defaultStrokeStyle ??
					       (_defaultStrokeStyle = (NStrokeStyle) NativeMethods.StrokeEmpty.Clone());
				}
				set { _defaultStrokeStyle = value; }
			}

			/// <summary>
			/// Reading never yields null because the getter falls back to DefaultStrokeStyle.
			/// Setting null stores the default only if one was already created, since the setter
			/// reads the field and not the lazy property.
			/// </summary>
			public sealed override NStrokeStyle StrokeStyle
			{
				get { return base.StrokeStyle ?? DefaultStrokeStyle; }
				set
				{
					if (value == null && _defaultStrokeStyle != null)
					{
						base.StrokeStyle = _defaultStrokeStyle;
					}
					else
					{
						base.StrokeStyle = value;
					}
				}
			}

			#endregion Properties

			#region Public Methods // (1)

			public override object Clone()
			{
				// The clone shares the same default stroke reference as the source rather than
				// cloning it again.
				return new NMyStyle(this) {_defaultStrokeStyle = _defaultStrokeStyle};
			}

			#endregion Public Methods
		}

		internal static ConnectorFactory Factory
		{
			get { return _factory ?? (_factory = new ConnectorFactory()); }
		}

		#endregion fields
		/// <summary>
		/// Saved scheme marker. A value below 1 after loading makes OnDeserialized run the error
		/// corrector once and then raise the value to 1.
		/// </summary>
		private int _versionScheme = 1;

		#region Properties // (1)

		/// <summary>
		/// Not serialized, so OnDeserialized restores it through SetDefaultState.
		/// </summary>
		[NonSerialized]
		private IConnectorState _connectorState = DomainLayer.States.DefaultConnectorState.Instance;

		[OnDeserialized]
		private void OnDeserialized(StreamingContext sc)
		{
			SetDefaultState();
			if (!Protection.TrackersEdit)
			{
				// ORs the TrackersEdit bit into the existing mask, so every other protection flag
				// is kept.
				Protection = new NAbilities(Protection.Mask | AbilitiesMask.TrackersEdit);
			}

			if (_versionScheme < 1)
			{
				ConnectorErrorCorrector.Instance.Correct(this);
				_versionScheme = 1;
			}
		}

		/// <summary>
		/// Walks the plugs' inward ports, keeps those that are PortConnection, and returns the
		/// first of Output type. It throws if there are no plugs or no such port.
		/// </summary>
		internal PortConnection GetOutputPort()
		{
			if (Plugs == null)
			{
				throw new InvalidOperationException();
			}

			var outputPort = Plugs.Nodes
				.Cast<NPlug>()
				.Select(item => (NConnectionPoint) item)
				.Select(item => item.InwardPort)
				.OfType<PortConnection>()
				.FirstOrDefault(item => item.TypePort == PortType.Output);

			if (outputPort == null)
			{
				throw new InvalidOperationException(Resources.DelayLineOutputPortNotDefined);
			}

			return outputPort;
		}

		/// <summary>
		/// Same search for an Input-type port, but it returns null when none is found instead of
		/// throwing.
		/// </summary>
		internal PortConnection GetInputPort()
		{
			if (Plugs == null)
			{
				throw new InvalidOperationException();
			}

			var inputPort = Plugs.Nodes
				.Cast<NPlug>()
				.Select(item => (NConnectionPoint) item)
				.Select(item => item.InwardPort)
				.OfType<PortConnection>()
				.FirstOrDefault(item => item.TypePort == PortType.Input);

			return inputPort;
		}

		#endregion Properties

		#region Public Methods // (5)

		/// <summary>
		/// Returning false turns off rerouting for these connectors.
		/// </summary>
		public override bool CanReroute()
		{
			return false;
		}

		/// <summary>
		/// The distance argument is not used. Points are simplified by LineRule only while a
		/// ConnectorPointsService is active, and history is paused around the rewrite and resumed
		/// in finally, even if LineRule throws.
		/// </summary>
		public override void MergePoints(float distance)
		{
			if (Drawing == null)
			{
				throw new InvalidOperationException();
			}

			var pointsService =
				(ConnectorPointsService)
				Drawing.GetServiceOfType(typeof (ConnectorPointsService));


			var historyManager = Drawing.GetServiceOfType(typeof (HistoryManager));
			var rule = new LineRule(null);
			try
			{
				if (historyManager != null) historyManager.Pause();
				if (pointsService != null && pointsService.Status == ServiceStatus.Active)
				{
					Points = rule.Run(Points).ToArray();
				}
			}
			finally
			{
				if (historyManager != null) historyManager.Resume();
			}
		}

		/// <summary>
		/// Select and Deselect do no drawing themselves; the current state object decides the
		/// appearance.
		/// </summary>
		internal void Select()
		{
			_connectorState.HandleSelect(this);
		}

		public void Deselect()
		{
			_connectorState.HandleDeselect(this);
		}

		public void SetDefaultState()
		{
			// Deselect runs after the swap so the new state's unselected look is applied at once.
			_connectorState = DomainLayer.States.DefaultConnectorState.Instance;

			Deselect();
		}

		public void SetWarningState()
		{
			_connectorState = DomainLayer.States.WarningConnectorState.Instance;
			Deselect();
		}

		public void SetErrorState()
		{
			throw new NotSupportedException();
		}

		public void DefreezeState()
		{
			throw new NotSupportedException();
		}

		public override string ToString()
		{
			// A missing plug gives an empty side. With only a start plug on shape A the result is
			// "A - ".
			var startPort = (StartPlug == null) ? null : ((NConnectionPoint) StartPlug).InwardPort;
			var endPort = (EndPlug == null) ? null : ((NConnectionPoint) EndPlug).InwardPort;
			return string.Format(
				"{0} - {1}",
				(startPort == null) ? string.Empty : startPort.Shape.ToString(),
				(endPort == null) ? string.Empty : endPort.Shape.ToString());
		}

		#endregion Public Methods
	}
}
