/*
 * Holds a scheme variable whose name, type, retain flag and default value live in this object, and
 * maps it onto a program variable during code generation. GetRealVariable yields a retained
 * variable when IsRetain is set, a temporary variable built from the references when the variable
 * is not virtual, and null otherwise. The program index is cached in _indexVariable so later calls
 * return the same variable. Snapshots carry the name, retain flag and type.
 */
using System;
using System.Linq;
using Owen.ExternalInterfaces.Validators;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Events;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
	[Serializable]
	public sealed class VariableInfo :
		BaseVariableInfo,
		IVariableValueRange,
		IVariableStyleName
	{
		private bool _isRetain;
		private string _name;
		private VariableType _typeVariable;

		public override bool IsVirtual
		{
			// Retained variables are never virtual; otherwise the variable is virtual when all
			// references are internal, which also holds with no references at all.
			get { return _isRetain ? false : GetReferences().All(item => item.IsInternal()); }
		}

		public override bool IsRetain
		{
			get { return _isRetain; }
			set { _isRetain = value; }
		}

		public VariableInfo(VariableType variableType = VariableType.Auto)
			: this(Guid.NewGuid(), variableType)
		{
		}

		public VariableInfo(Guid uniqueId, VariableType variableType = VariableType.Auto)
			: base(uniqueId)
		{
			_typeVariable = variableType;
			_defaultValue.ConvertToNewType(_typeVariable);
		}

		public VariableInfo(StandardVariableSnapshot snapshot)
			: base(snapshot.VariableSnapshot)
		{
			_typeVariable = snapshot.DataType;
			_defaultValue.ConvertToNewType(_typeVariable);
			_isRetain = snapshot.IsRetain;
			_name = snapshot.Name;
		}

		public StandardVariableSnapshot CreateSnapshot()
		{
			return new StandardVariableSnapshot(CreateVariableSnapshot(), _name, _isRetain, _typeVariable);
		}

		private BaseVariable GetRetainVariable(ProgramCode program)
		{
			// -1 means no index yet: the first call takes the next program index and creates the
			// variable with the default value, and later calls look it up by that index.
			if (_indexVariable != -1) return program.GetVariable(_indexVariable);

			_indexVariable = program.GetNextIndexVariable();
			return program.CreateRetainVariable(_indexVariable, _typeVariable, _defaultValue.Value);
		}

		private BaseVariable GetTemporaryVariable(ProgramCode program)
		{
			// Same caching as GetRetainVariable, but the new variable is built from the current
			// references instead of the default value.
			if (_indexVariable != -1) return program.GetVariable(_indexVariable);

			_indexVariable = program.GetNextIndexVariable();
			return program.CreateVariableByReferences(_indexVariable, _typeVariable, GetReferences());
		}

		public override BaseVariable GetRealVariable(ProgramCode program)
		{
			// Retain is checked before IsVirtual, and IsVirtual is false for retained variables
			// anyway.
			if (_isRetain) return GetRetainVariable(program);

			if (!IsVirtual) return GetTemporaryVariable(program);

			return null;
		}

		public TResult GetMaximumValue<TResult>()
		{
			switch (_typeVariable)
			{
				case VariableType.Dword:
					// A Dword here always reports uint.MaxValue, whatever its size.
					return (TResult) Convert.ChangeType(uint.MaxValue, typeof(TResult));
				case VariableType.Float:
					return (TResult) Convert.ChangeType(float.MaxValue, typeof(TResult));
				default:
					throw new NotSupportedException();
			}
		}

		public string GetVariableStyle()
		{
			return "WHITE";
		}

		public override string ToString()
		{
			return string.Format(Resources.VariableNameTemplate, _name);
		}

		public override BaseVariableInfo CloneWithNewId()
		{
			// Type goes through the constructor, which converts the default value before the
			// initializer replaces it with a clone; name, comment, retain flag and owner id are
			// copied, and the new instance gets a fresh id.
			return new VariableInfo(_typeVariable)
			{
				NameVariable = NameVariable,
				Comment = Comment,
				IsRetain = IsRetain,
				DefaultValue = (ValuePropertyEx) DefaultValue.Clone(),
				_ownerUniqueId = _ownerUniqueId
			};
		}

		internal void CopyFrom(ElementVarSTORE.PropertyElementSTORE property)
		{
			// Only the retain flag and default value come from the STORE element's property; name
			// and type stay as they are.
			_isRetain = property.IsRetain;
			_defaultValue = property.DefaultValue;
		}

		protected override VariableType GetVariableType()
		{
			return _typeVariable;
		}

		protected override void SetVariableType(VariableType variableType)
		{
			_typeVariable = variableType;
		}
		
		protected override void SetNameVariable(string value)
		{
			_name = value;
		}

		protected override string GetNameVariable()
		{
			return _name;
		}
	}
}
