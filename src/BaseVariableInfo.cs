/*
 * Tracks which diagram elements and other targets read or write a variable, holding these links in
 * a reference counter that is created on first use and keyed by the variable's unique id. Derived
 * classes supply the name, type, retain flag and runtime variable. The base raises domain events
 * when the name or type changes, and ReferencesChanged when references are added or removed. A
 * read or write link counts as internal or external by comparing the element's drawing id with the
 * owner id, so OwnerUniqueId must be set before linking. Equality and hashing rest on the unique
 * id, while sorting uses the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay.Events;
using Owen.ProgrammableRelay;
using Owen.General;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Properties;
using Owen.General.Interfaces;

namespace ProgramRelayFBD
{
	[Serializable]
	public abstract class BaseVariableInfo : IVariableDescriptor, IVariableStorage, ICloneable, IComparable
	{
		/// <summary>
		/// Identity of the variable; equality, hashing and every call into the reference counter
		/// use it.
		/// </summary>
		protected readonly Guid _uniqueId;

		/// <summary>
		/// Not serialized, so after deserialization it is Guid.Empty until OwnerUniqueId is
		/// assigned again, and links made before then are classified against the empty id.
		/// </summary>
		[NonSerialized]
		protected Guid _ownerUniqueId;

		protected ValuePropertyEx _defaultValue;
		protected string _comment;

		/// <summary>
		/// Non-serialized fields come back null, so OnDeserializing rebuilds this; references are
		/// therefore not persisted with the variable.
		/// </summary>
		[NonSerialized]
		private Lazy<SafeReferenceCounter> _safeReferenceCounter;

		#region Cachable properties

		/// <summary>
		/// -1 marks the cached index as unset; ResetIndex restores that state.
		/// </summary>
		[NonSerialized]
		protected int _indexVariable = -1;

		#endregion //Cachable properties

		
		#region Abstract methods

		public abstract bool IsVirtual { get; }
		public abstract bool IsRetain { get; set; }

		protected abstract VariableType GetVariableType();
		protected abstract void SetVariableType(VariableType variableType);
		protected abstract string GetNameVariable();

		public abstract BaseVariable GetRealVariable(ProgramCode program);

		public abstract BaseVariableInfo CloneWithNewId();

		#endregion //Abstract methods

		
		#region Event

		/// <summary>
		/// The field target keeps subscribers out of the serialized graph.
		/// </summary>
		[field: NonSerialized]
		internal event EventHandler ReferencesChanged;

		
		#endregion //Event

		protected BaseVariableInfo(Guid variableUniqueId)
		{
			_uniqueId = variableUniqueId;
			_defaultValue = new ValuePropertyEx(0L, 0L, 1L);

			_safeReferenceCounter = new Lazy<SafeReferenceCounter>(() => new SafeReferenceCounter(new List<BaseReferenceToVariableDescriptor>()));
		}
		/// <summary>
		/// Restores id, owner, comment and default value; the reference list starts empty, so links
		/// must be made again.
		/// </summary>
		protected BaseVariableInfo(VariableSnapshot snapshot)
		{
			_uniqueId = snapshot.UniqueId;
			_ownerUniqueId = snapshot.OwnerUniqueId;
			_comment = snapshot.Comment;
			_defaultValue = new ValuePropertyEx(snapshot.DefaultValue);

			_safeReferenceCounter = new Lazy<SafeReferenceCounter>(() => new SafeReferenceCounter(new List<BaseReferenceToVariableDescriptor>()));
		}

		/// <summary>
		/// Holds the state that the snapshot constructor reads back; references are not included.
		/// </summary>
		protected VariableSnapshot CreateVariableSnapshot()
		{
			return new VariableSnapshot(_uniqueId, _ownerUniqueId, _comment, _defaultValue.Value);
		}

		/// <summary>
		/// Runs before the formatter fills fields; without it _safeReferenceCounter would be null
		/// after deserialization and every reference method would throw NullReferenceException.
		/// </summary>
		[System.Runtime.Serialization.OnDeserializing]
		void OnDeserializing(System.Runtime.Serialization.StreamingContext sc)
		{
			_safeReferenceCounter = new Lazy<SafeReferenceCounter>(() =>new SafeReferenceCounter(new List<BaseReferenceToVariableDescriptor>()));
		}

		#region Protected virtual methods

		protected virtual void UpdateDefaultValueByVariableType(VariableType variableType)
		{
			_defaultValue.ConvertToNewType(variableType);
		}
		/// <summary>
		/// Called before SetVariableType in the TypeVariable setter, so GetVariableType() still
		/// returns the old type here.
		/// </summary>
		protected virtual VariableTypeChangedEvent CreateTypeChangedEvent(VariableType newValue)
		{
			return new VariableTypeChangedEvent(GetVariableType(), newValue, UniqueId);
		}
		protected virtual VariableNameChangedEvent CreateNameChangedEvent()
		{
			return new VariableNameChangedEvent(UniqueId);
		}

		/// <summary>
		/// The default ignores the value, yet the NameVariable setter still raises the name-changed
		/// event afterwards.
		/// </summary>
		protected virtual void SetNameVariable(string value) { }


		#endregion //Protected virtual methods

		#region Link variable methods

		/// <exception cref="InvalidOperationException">The readVariable already exists.</exception>
		/// <exception cref="InvalidOperationException">readVariable.Diagram == null</exception>
		public void AddReadingElement(Element readVariable, string propertyName)
		{
			// The empty variable takes no links, so the call silently does nothing.
			if (IsEmpty)
			{
				return;
			}

			// The duplicate check looks only at the element, not the property name, so one element
			// cannot read the same variable twice.
			if (GetReadVariables().Contains(readVariable))
			{
				throw new InvalidOperationException(Resources.String560);
			}

			var drawing = readVariable.Drawing;

			if (drawing == null)
			{
				throw new InvalidOperationException();
			}

			// An element in the owner's drawing yields an internal reference; any other drawing
			// yields an external one.
			var reference = _ownerUniqueId == drawing.UniqueId
				? ReferenceToDocumentType.Internal
				: ReferenceToDocumentType.External;

			var variableReference = new VariableReferenceFromDocument(readVariable, propertyName, reference, ReferenceAction.Read);

			AddVariableReference(variableReference);
		}

		/// <exception cref="InvalidOperationException">readVariable.Diagram == null</exception>
		public void RemoveReadingElement(Element readVariable)
		{
			if (IsEmpty)
			{
				return;
			}

			var drawing = readVariable.Drawing;

			if (drawing == null)
			{
				throw new InvalidOperationException();
			}

			// Only references of the matching kind are removed; the count is discarded, so an
			// unlinked element is ignored here.
			if (drawing.UniqueId == _ownerUniqueId)
			{
				RemoveInternalReference(readVariable);
			}
			else
			{
				RemoveExternalReference(readVariable);
			}
		}

		/// <exception cref="InvalidOperationException">writeVariable.Diagram == null</exception>
		internal void SetWritingElement(Element writeVariable, string propertyName)
		{
			if (IsEmpty)
			{
				return;
			}

			// Throws before any reference is built, leaving the list unchanged.
			var drawing = writeVariable.Drawing ?? throw new InvalidOperationException();
			var elementDrawingId = drawing.UniqueId;

			var referenceType = elementDrawingId == _ownerUniqueId
				? ReferenceToDocumentType.Internal
				: ReferenceToDocumentType.External;

			// WritingElement expects at most one write reference, since it reads them with
			// SingleOrDefault.
			var reference = new VariableReferenceFromDocument(writeVariable, propertyName,
				referenceType, ReferenceAction.Write);

			AddVariableReference(reference);
		}

		public void RemoveWritingVariable(NDiagramElement writeVariable)
		{
			if (IsEmpty)
			{
				return;
			}

			var drImage = writeVariable.Drawing;

			if (drImage == null)
			{
				throw new InvalidOperationException();
			}

			var remove = drImage.UniqueId == _ownerUniqueId
				? RemoveInternalReference(writeVariable)
				: RemoveExternalReference(writeVariable);


			// Unlike RemoveReadingElement, an element with no matching reference is an error here.
			if (remove == 0)
			{
				throw new InvalidOperationException(string.Format(Resources.String559, NameVariable));
			}
		}

		#endregion //Link variable methods
		
		public IRealVariable GetVariable(ProgramCode program)
		{
			return GetRealVariable(program);
		}
		
		/// <summary>
		/// Static so any caller can clear the cache; the next index lookup has to recompute it.
		/// </summary>
		internal static void ResetIndex(BaseVariableInfo info)
		{
			info._indexVariable = -1;
		}

		#region Reference-Methods

		public virtual void AddVariableReference(BaseReferenceToVariableDescriptor reference)
		{
			if (reference == null)
			{
				throw new ArgumentNullException(nameof(reference));
			}

			var list = _safeReferenceCounter.Value.GetReferences();

			// A reference equal to an existing one is dropped without raising ReferencesChanged.
			if (list.Any(item => Equals(item, reference)))
			{
				return;
			}

			_safeReferenceCounter.Value.Add(reference, _uniqueId);

			ReferencesChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <returns>Number of references deleted.</returns>
		private int RemoveInternalReference(object target)
		{
			// External references to the same target are kept; only internal ones go.
			var count = _safeReferenceCounter.Value.RemoveAll(_uniqueId, item =>
				item.IsInternal() && item.EqualsTarget(target));

			// Raised even when nothing was removed.
			ReferencesChanged?.Invoke(this, EventArgs.Empty);
			return count;
		}

		/// <returns>Number of references deleted.</returns>
		public virtual int RemoveExternalReference(object target)
		{
			var count = _safeReferenceCounter.Value.RemoveAll(_uniqueId, item =>
				item.IsExternal() && item.EqualsTarget(target));

			ReferencesChanged?.Invoke(this, EventArgs.Empty);
			return count;
		}

		public virtual void RemoveVariableReference(BaseReferenceToVariableDescriptor reference)
		{ 
			_safeReferenceCounter.Value.Remove(reference, UniqueId); 

			ReferencesChanged?.Invoke(this, EventArgs.Empty);
		}

		public virtual void RemoveAllVariableReferences(object target)
		{
			_safeReferenceCounter.Value.RemoveAll(UniqueId, item => item.EqualsTarget(target));

			ReferencesChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion //Reference-Methods

		internal bool CanChangeVariableType(VariableType newType)
		{
			// An unchanged type is always allowed; otherwise every reference must accept the new
			// type, and with no references All returns true.
			if (newType == TypeVariable)
			{
				return true;
			}

			return GetReferences().All(item => item.CanChangeVariableType(newType));
		}

		protected virtual bool OnTypeVariableChanging(VariableType newValue)
		{
			return true;
		}

		protected virtual void OnCommentChanged()
		{
			// Copies the new comment onto each element linked from a document; other reference
			// kinds are not touched.
			var param = GetReferences().OfType<VariableReferenceFromDocument>().Select(item => item.Element);

			foreach (Element e in param)
			{
				e.Property.Comment.Value = Comment;
			}
		}

		public IEnumerable<Element> GetReadVariables()
		{
			// Write references are left out, so the writing element appears here only if it also
			// has a read link.
			return GetReferences().OfType<VariableReferenceFromDocument>().
				Where(item => item.ReferenceAction == ReferenceAction.Read).Select(item => item.Element);
		}
		public BaseReferenceToVariableDescriptor FindReferenceByTarget(object target)
		{
			return GetReferences().FirstOrDefault(item => item.EqualsTarget(target));
		}
		public virtual IEnumerable<BaseReferenceToVariableDescriptor> GetReferences()
		{
			return _safeReferenceCounter.Value.GetReferences();
		}

		internal string GetNumericListReferences()
		{
			var n = 1;

			// With two references this yields "1. <i>pathA</i><br/>2. <i>pathB</i>"; n is captured
			// and bumped per item, and an empty list gives an empty string.
			return string.Join("<br/>", _safeReferenceCounter.Value.GetReferences().
				Select(item => n++ + ". <i>" + item.GetPath() + "</i>").ToArray());
		}

		protected bool IsEquals(BaseVariableInfo other)
		{
			return other != null && _uniqueId.Equals(other._uniqueId);
		}

		public override int GetHashCode()
		{
			return _uniqueId.GetHashCode();
		}
		/// <summary>
		/// Any object that is not a BaseVariableInfo, null included, compares as equal.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj is BaseVariableInfo x)
			{
				return string.Compare(NameVariable, x.NameVariable, StringComparison.CurrentCulture);
			}

			return 0;
		}
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			// The runtime types must match exactly, so two different derived types with the same
			// id are not equal.
			return obj.GetType() == GetType() && IsEquals((BaseVariableInfo)obj);
		}

		public static bool operator ==(BaseVariableInfo a, BaseVariableInfo b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}

			// A null a with a non-null b gives false; a non-null a defers to Equals, which handles
			// a null b.
			return (object)a != null && a.Equals(b);
		} 
		public static bool operator !=(BaseVariableInfo a, BaseVariableInfo b)
		{
			return !(a == b);
		}

		/// <summary>
		/// Shallow copy that keeps the same id, so it equals the original, and shares its default
		/// value object, lazy reference counter and event subscribers.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}



		/// <summary>
		/// A variable already retained may stay so; otherwise every reference must support retain.
		/// </summary>
		public bool CanSetRetain()
		{
			if (IsRetain)
			{
				return true;
			}

			return GetReferences().All(item => item.IsRetainSupported());
		}

		public virtual bool IsEmpty => false;
		/// <summary>
		/// Reads the counter directly, creating it if not yet created.
		/// </summary>
		public bool IsUsedInProject => _safeReferenceCounter.Value.GetReferences().Any(); 

		public string NameVariable 
		{ 
			get => GetNameVariable();

			set
			{
				// An unchanged name raises no event.
				if (string.Equals(GetNameVariable(), value, StringComparison.InvariantCulture))
				{
					return;
				}

				SetNameVariable(value);

				var e = CreateNameChangedEvent();

				// A null event, as from the empty variable, means nothing is raised.
				if (e != null)
				{
					DomainEvents.Raise(e);
				}

			} 
		}

		public virtual string Comment 
		{
			get => _comment;

			set
			{
				// Assigning the same text does nothing, so linked elements are not rewritten.
				if (string.Equals(_comment, value, StringComparison.CurrentCulture))
				{
					return;
				}

				_comment = value;
				OnCommentChanged();
			}
		} 	

		internal ValuePropertyEx DefaultValue
		{
			get { return _defaultValue; }
			set { _defaultValue = value; }
		}

		public VariableType TypeVariable
		{
			get => GetVariableType();

			set
			{
				// A derived class can veto the change through OnTypeVariableChanging; the setter
				// then returns silently.
				if (GetVariableType() == value || !OnTypeVariableChanging(value))
				{
					return;
				}

				var typeChanged = CreateTypeChangedEvent(value);

				SetVariableType(value);

				// Switching to Empty leaves the previous default value unconverted.
				if (value != VariableType.Empty)
				{ 
					UpdateDefaultValueByVariableType(value); 
				}

				if (typeChanged != null)
				{
					DomainEvents.Raise(typeChanged);
				}
			}
		}

		private bool ShouldSerializeTypeVariable()
		{
			// True only for the empty singleton.
			return Equals(this,EmptyVariableInfo.Instance);
		}

		/// <summary>
		/// Null when there is no write reference; throws InvalidOperationException if more than one
		/// exists.
		/// </summary>
		internal Element WritingElement => GetReferences().OfType<VariableReferenceFromDocument>().
			SingleOrDefault(item => item.ReferenceAction == ReferenceAction.Write)?.Element;

		public virtual Guid UniqueId => _uniqueId;
		/// <exception cref="InvalidOperationException">The value cannot be empty.</exception>
		public Guid OwnerUniqueId
		{
			get => _ownerUniqueId;

			set
			{
				// Guid.Empty is rejected, so once set the owner id can only be replaced, not
				// cleared.
				if (Equals(value, Guid.Empty))
				{
					throw new InvalidOperationException();
				}

				_ownerUniqueId = value;
			}
		}
	}
}
