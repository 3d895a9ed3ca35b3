/*
 * A serializable variable whose name and type come from a VariableDescription rather than its own
 * state. It obtains its runtime variable through a getter object built by reflection from that
 * description. It is saved to and restored from a ServiceVariableSnapshot, cannot be cloned, and
 * counts as virtual when not retained and referenced only internally. As a service provider it
 * answers only the drawing simulation service request, reached through the drawing of the first
 * document element that references it.
 */
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using System;
using System.Linq;
using Nevron.Diagram.WinForm;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using Nevron.Dom;
using System.Drawing.Imaging;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.Helper;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.Models
{
	[Serializable]
	sealed class ServiceVariableInfo : BaseVariableInfo, IServiceProvider, IVariableStyleName
	{
		VariableDescription _variableDescription;

		[NonSerialized]
		BaseVariableGetter _variableGetter;

		internal VariableDescription VariableDescriptor
		{
			get
			{ 
				return _variableDescription;
			}
			set
			{ 
				_variableDescription = value;
			}
		}

		public ServiceVariableInfo(VariableDescription variableDescription, Guid ownerDocumentId)
			: base(Guid.NewGuid())
		{
			// A new random id is assigned by the base; the owner id ties the variable to its
			// document.
			_variableDescription = variableDescription;
			_ownerUniqueId = ownerDocumentId;
		}

		public ServiceVariableInfo(ServiceVariableSnapshot snapshot)
			: base(snapshot.VariableSnapshot)
		{
			// The base restores the shared variable state; only the description is rebuilt here.
			_variableDescription = new VariableDescription(snapshot.DescriptionSnapshot);
		} 

		public ServiceVariableSnapshot CreateSnapshot()
		{
			return new ServiceVariableSnapshot(CreateVariableSnapshot(),_variableDescription.CreateSnapshot());
		}

		public override BaseVariableInfo CloneWithNewId()
		{
			throw new NotSupportedException();
		}
 
		public override bool IsVirtual
		{
			get
			{ 
				if (!this.IsRetain)
				{ 
					// A non-retained variable is virtual when every reference is internal; with no
					// references at all, All returns true, so it also counts as virtual.
					return this.GetReferences().All(item => item.IsInternal());
				}
				return false;
			}
		}

		/// <summary>
		/// существует только в режиме симуляции
		/// для ВУ - входы Init_value и Set_Value
		/// для памяти - вход Retain
		/// </summary>
		public override bool IsRetain { get; set; }

		public override BaseVariable GetRealVariable(ProgramCode program)
		{
			if (_variableGetter == null)
			{
				// The getter is built once and cached, and because the field is non-serialized it
				// is rebuilt after deserialization. Type.GetType with throwOnError true throws if
				// the name cannot be resolved, and the type needs a constructor taking the
				// arguments object and this info.
				var descriptor = _variableDescription.VariableGetter;
				var type = Type.GetType(descriptor.Type, true);
				_variableGetter = (BaseVariableGetter)Activator.CreateInstance(type,descriptor.Arguments, this);
			}
			return _variableGetter.GetVariable(program,this);
        }

		public string GetVariableStyle()
		{
			return "ServiceVariableStyle";
		}

		protected override VariableType GetVariableType()
		{
			return _variableDescription.Type;
		}

		/// <summary>
		/// Setting the type has no effect; the type always comes from the description.
		/// </summary>
		protected override void SetVariableType(VariableType variableType)
		{
		}

		protected override string GetNameVariable()
		{
			return _variableDescription.DisplayName;
		}

		public override string ToString()
		{
			return string.Format(Properties.Resources.VariableNameTemplate,_variableDescription.DisplayName);
		}

		public object GetService(Type serviceType)
		{
			// Matches by simple type name, not Type identity. The chain yields null if no document
			// reference, drawing, main view or service is found, and any other request throws
			// NotSupportedException.
			if (serviceType.Name == nameof(DrawingSimulationService))
			{
				return GetReferences().OfType<VariableReferenceFromDocument>().Select(item=>item.Element).FirstOrDefault()?.Drawing?.GetMainView()?.GetServiceOfType(typeof(DrawingSimulationService));
			}
			throw new NotSupportedException();
		}
	}
}
