/*
 * Represents a macro scheme: a drawing document whose input and output nodes form the macro's
 * interface. Its descriptive data (name, author, group, description, modification id) lives in a
 * separate MacroMetaData object that is excluded from serialization. A macro gets that metadata
 * either from the device-description constructor or from FromSnapshot, and CreateSnapshot is the
 * reverse path. InitializeAsNew rebuilds the metadata from the current input/output nodes.
 * SynchronizeInputOutput renumbers those nodes by vertical position, and SetModifiedDocument
 * stamps a new modification id into both the document and its metadata. PropertyMacro exposes the
 * editable fields to the properties dialog.
 */
using Owen.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Nevron.GraphicsCore;

using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Owen.General;
using ProgramRelayFBD.DomainLayer.DrawingDocumentAggregate;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Macroes
{
	/// <summary>
	/// Класс Макроса
	/// </summary>
	[Serializable]
	public class Macro : DrawingDocument, IDocumentInfo, IMacroDocument
	{
		[NonSerialized]
		internal const int MaxPlugTextLength = 14;

		/// <summary>
		/// Kept in the serialized macro and in its snapshot, and changed through
		/// PropertyMacro.Password; InitializeAsNew records in the metadata only whether it is
		/// non-empty.
		/// </summary>
		string password;

		/// <summary>
		/// Stays Guid.Empty until SetModifiedDocument issues a fresh value or a snapshot restores
		/// one; InitializeAsNew resets it to empty.
		/// </summary>
		Guid idLastUpdating = Guid.Empty;
		
		/// <summary>
		/// Excluded from serialization, so it is null after the parameterless constructor or after
		/// deserialization until assigned; the accessors below dereference it without a null check.
		/// </summary>
		[NonSerialized]
		MacroMetaData _metaData;

	    public MacroMetaData MetaData => _metaData;

		[XmlIgnore]
		public string Password => password;

        public string Author
        {
            get
            {
                return _metaData.Author;
			}
            protected set
            {
				_metaData.Author = value;
			}
        }

        public string GroupName
        {
			get
            {
			    return _metaData.GroupName;
			}
            protected set
            {
				_metaData.GroupName = value;
			}
        }

        public Guid IdLastUpdating 
		{
			get
			{
				return idLastUpdating;
			}
			set
			{
				idLastUpdating = value;
			}
		}

		public IEnumerable<NDiagramElement> GetActiveLayerNodes()
		{
			return ActiveLayer.Nodes;
		}

		public string Descriptor
		{
			get
			{
				// Falls back to a resource text when the stored description is null or empty, so
				// an empty value is never returned as is.
				return string.IsNullOrEmpty(_metaData.Description) ? Resources.String419 : _metaData.Description;
			}
			protected set
			{
				_metaData.Description = value;
			}
		}

		public string DocumentName
		{
			get
			{
				// Same fallback as Descriptor, with its own resource text used when the macro has
				// no name.
				return string.IsNullOrEmpty(_metaData.Name) ? Resources.String161 : _metaData.Name;
			}
			protected set
			{
				_metaData.Name = value;
			}
		}

		/// <summary>
		/// Forwards to DocumentName, so reading gets the fallback text and writing goes into the
		/// metadata.
		/// </summary>
		public override string Name
		{
			get
			{
				return DocumentName;
			}
			set
			{
				DocumentName = value;
			}
		}

		/// <summary>
		/// Упорядочить пины по позиции
		/// </summary>
		[NonSerialized]
		bool _orderPlugsByPosition;
		/// <summary>
		/// Backed by a non-serialized field, so it reads false after deserialization until set
		/// again; while false, SynchronizeInputOutput does nothing.
		/// </summary>
		public bool OrderPlugsByPosition
		{
			get
			{
				return _orderPlugsByPosition;
			}
			set
			{
				_orderPlugsByPosition = value;
			}
		}

		/// <summary>
		/// Static, so one MacroContainerFactory is created lazily on first access and shared by
		/// every Macro instance.
		/// </summary>
		[NonSerialized]
		static BaseContainerFactory containerFactory;
		internal override BaseContainerFactory ContainerFactory
		{
			get
			{
				return containerFactory ?? (containerFactory = new MacroContainerFactory());
			}
		}

		public Macro()
			: base()
		{
		}

		public Macro(DeviceDescription deviceDescription)
			:base(deviceDescription)
		{
			// The metadata takes the UniqueId the document has once the base constructor has run,
			// so both refer to the same id.
			_metaData = new MacroMetaData()
			{
				UniqueId = UniqueId,
			};
			// The property object is sized from the document's current Width and Height.
			property = new PropertyMacro(this, Width, Height);
		}

		/// <summary>
		/// Does not set the metadata; FromSnapshot, its caller in this class, assigns it
		/// afterwards.
		/// </summary>
		Macro(MacroDocumentSnapshot snapshot)
			: base(snapshot.DocumentSnapshot)
		{
			password = snapshot.Password;
			idLastUpdating = snapshot.LastUpdatingId;
			property = new PropertyMacro(this, snapshot.DocumentSnapshot.Bounds.Width, snapshot.DocumentSnapshot.Bounds.Height);
		}

		internal static Macro FromSnapshot(MacroDocumentSnapshot snapshot, MacroMetaData metaData)
		{
			// The object initializer runs after the constructor, so the metadata is still null
			// while the constructor chain executes.
			var macro = new Macro(snapshot)
			{
				_metaData = metaData,
			};
			// Only variable infos for which StandardVariableNameIsNullSpecification does not hold
			// are added to the variable manager; the snapshot's other variable infos are dropped.
			var spec = new NotSpecification<IVariableDescriptor>(new DomainLayer.VariableDescriptors.Specifications.StandardVariableNameIsNullSpecification());
			macro.ManagerInfoVariables.AddRange(snapshot.DocumentSnapshot.VariableInfos.Where(item => spec.IsSatisfied(item)));
			return macro;
		}

		public MacroDocumentSnapshot CreateSnapshot(ISpecification<BaseVariableInfo> variableSpecification = null)
		{
			// Wraps the base document snapshot with the password and last-update id, the two
			// values the snapshot constructor restores; the optional specification is passed to
			// the base to filter variables.
			return new MacroDocumentSnapshot(base.CreateSnapshot(variableSpecification), this.password, this.idLastUpdating);
		}

		public override string ToString()
		{
			return string.Format(Resources.MacroSchemeString, DocumentName);
		}

		public override string Title
		{
			get
			{
				return Resources.String51 + " \"" + DocumentName + "\"";
			}
		}

		public override string GetTooltipDocument()
		{
			return null;
		}

		/// <summary>
		/// Возвращает набор комманд для контекстного меню схемы
		/// </summary>
		/// <param name="view">Вид, которому принадлежит эта схема</param>
		/// <param name="contextMenuCommandFactory">Фабрика контекстных комманд</param>
		/// <returns>Набор комманд для контекстного меню схемы</returns>
		public override IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
		{
			// Union merges the base document commands with the macro-specific ones and drops
			// duplicates by default equality.
			return base.GetContextMenuCommands(view, contextMenuCommandFactory).Union(MacroContextCommandFactory.GetDocumentContextCommands(this));
		}

		internal void InitializeAsNew(string macroName)
		{
			// A fresh UniqueId is taken before the metadata is rebuilt, so the metadata receives
			// the new id rather than the old one.
			this.UniqueId = Guid.NewGuid();
			this.IdLastUpdating = Guid.Empty;
			// The name is written into the current metadata before Initialize is called on it.
			this.DocumentName = macroName;
			// Rebuilds the metadata from the current MacroInput and MacroOutput nodes. It also
			// passes whether a non-empty password is set, the current local time and an empty
			// modification id.
			_metaData = _metaData.Initialize(GenerateMetaDataInputs(), GenerateMetaDataOutputs(), UniqueId,!string.IsNullOrEmpty(Password), DateTime.Now, Guid.Empty);
			// Cleared after all the assignments above, so the freshly initialized macro starts
			// unmodified.
			IsModified = false;
		}

		/// <summary>
		/// Возвращает набор внутренних макросов
		/// </summary>
		public IEnumerable<Macro> GetInternalMacroes()
		{
			//с начала находим внешний макрос, затем следующий макрос и так далее
			foreach (var macroTemplate in ActiveLayer.Children(ElementMacro.FilterOfElement).OfType<ElementMacro>())
			{
				// Each nested macro is validated, then its own nested macros are yielded before
				// it: for a macro A containing B, which contains C, A yields C and then B. Being
				// an iterator, this validation only happens as the sequence is enumerated.
				var innerMacro = (Macro)macroTemplate.MacroDocument;
				innerMacro.Validate();
				foreach (var macro in innerMacro.GetInternalMacroes())
				{
					yield return macro;
				}
				yield return innerMacro;
			}
		}

		IEnumerable<MacroMetaDataInput> GenerateMetaDataInputs()
		{
			// Lazy and re-evaluated on each enumeration: one entry per MacroInput node in layer
			// order. A node whose Property is not a PropertyMacroInput still yields a default
			// entry, so the entry count equals the node count.
			return ActiveLayer.Nodes.OfType<MacroInput>().Select(mi =>
			{
				var property = mi.Property as MacroInput.PropertyMacroInput;
				return property == null ? new MacroMetaDataInput() : new MacroMetaDataInput(property.NameInput, property.TypeInput, property.Comment.Value);
			});
		}

		IEnumerable<MacroMetaDataOutput> GenerateMetaDataOutputs()
		{
			// Mirror of GenerateMetaDataInputs for MacroOutput nodes, with the same default entry
			// for a node lacking a PropertyMacroOutput.
			return ActiveLayer.Nodes.OfType<MacroOutput>().Select(mo =>
			{
				var property = mo.Property as MacroOutput.PropertyMacroOutput;
				return property == null ? new MacroMetaDataOutput() : new MacroMetaDataOutput(property.NameOutput, property.TypeOutput, property.Comment.Value);
			});
		}

		internal void SetModifiedDocument()
		{
			//обновляем информацию о последнем изменении
			this.idLastUpdating = Guid.NewGuid();
			// The same new id goes into the metadata, so document and metadata agree on the latest
			// modification; every call produces a different id.
			this._metaData.ModificationId = idLastUpdating;
		}

		/// <summary>
		/// прямоугольник для перетаскивания Макроса по схеме
		/// </summary>
		protected override NRectangleF GetMoveRectangle()
		{
			// 30 units are trimmed from both the left and right edges and the full height is kept:
			// bounds at X=100 with width 200 give a move rectangle at X=130 with width 140.
			float dx = 30f;
			return new NRectangleF(Bounds.X + dx, Bounds.Y, Bounds.Width - dx * 2, Bounds.Height);
		}

		/// <summary>
		/// Синхронизировать логические входы и выходы макроса с графическими
		/// </summary>
		public void SynchronizeInputOutput()
		{
			if (!_orderPlugsByPosition)
			{
				return;
			}

			bool isChanged = false;
			// Indices follow top-to-bottom order of Location.Y, and OrderBy is stable, so nodes at
			// equal Y keep their layer order. Example: inputs at Y 50, 10 and 30 receive indices
			// 2, 0 and 1.
			var inputs = ActiveLayer.Nodes.OfType<MacroInput>().OrderBy(item => item.Location.Y).ToList();
			foreach (var inputNode in inputs)
			{
				int inputIndex = inputs.IndexOf(inputNode);
				if (inputNode.IndexInput != inputIndex)
				{
					// Only nodes whose index differs are updated, so a layout already in order
					// leaves the document unmodified.
					inputNode.SetIndexByPosition(inputIndex);
					isChanged = true;
				}
			}
			// Outputs are numbered independently of inputs, starting again at 0.
			var outputs = ActiveLayer.Nodes.OfType<MacroOutput>().OrderBy(item => item.Location.Y).ToList();
			foreach (var outputNode in outputs)
			{
				int outputIndex = outputs.IndexOf(outputNode);
				if (outputNode.IndexOutput != outputIndex)
				{
					outputNode.SetIndexByPosition(outputIndex);
					isChanged = true;
				}
			}
			if (isChanged)
			{
				// Any renumbering, of inputs or outputs, produces exactly one new modification id.
				SetModifiedDocument();
			}
		}

		/// <summary>
		/// класс PropertyMacro используется для отображения свойств выделенного объекта в диалоге Свойтва Макроса
		/// </summary>
		[Serializable]
		public class PropertyMacro : PropertyDocument
		{
			[MyCategory("String51")]
			[MyDisplayName("String170")]
			[MyDescription("String171")]
			public new string Name
			{
				get
				{
					return ((Macro)Document).DocumentName;
				}
				set
				{
					string macroName = value;
					// Names longer than 10 characters are cut to their first 10, so
					// "Controller123" becomes "Controller".
					if( macroName.Length > 10) 
					{
						macroName = macroName.Substring(0,10);
					}
					((Macro)Document).DocumentName = macroName;
					// The presenter refreshes the document title, which Title builds from
					// DocumentName.
					Program.MainForm.Presenter.UpdateTitleDocument(Document);
				}
			}
			
			/// <summary>
			/// Returning false from these ShouldSerialize methods makes the property grid treat the
			/// values as defaults, so they are not shown in bold or persisted by designer
			/// serialization; new hides the base method of the same name.
			/// </summary>
			new bool ShouldSerializeName() { return false; }


			[MyCategory("String51")]
			[MyDisplayName("String172")]
			public string Descriptor
			{
				get
				{
					return ((Macro)Document).Descriptor;
				}
				set
				{
					((Macro)Document).Descriptor = value;
				}
			}
			bool ShouldSerializeDescriptor() { return false; }

			[MyCategory("String51")]
			[MyDisplayName("String354")]
			[MyDescription("String355")]
			public string Author
			{
				get
				{
					return ((Macro)Document).Author;
				}
				set
				{
					((Macro)Document).Author = value;
				}
			}
			bool ShouldSerializeAuthor() { return false; }

			[MyCategory("String51")]
			[MyDisplayName("String349")]
			[MyDescription("String350")]
			public string GroupName
			{
				get
				{
					return ((Macro)Document).GroupName;
				}
				set
				{
					((Macro)Document).GroupName = value;
				}
			}
			bool ShouldSerializeGroupName() { return false; }

			[MyCategory("String51")]
			[MyDisplayName("String351")]
			[MyDescription("String352")]
			public string Password
			{
				get
				{
					// The nested class reaches the macro's private password field directly; apart
					// from the snapshot constructor, this setter is the one place in Macro that
					// writes it.
					return ((Macro)Document).password;
				}
				set
				{
					((Macro)Document).password = value;
				}
			}
			bool ShouldSerializePassword() { return false; }


			public PropertyMacro()
			: base()
			{
			}

			/// <summary>
			/// Macro passes either its current size or the snapshot bounds here.
			/// </summary>
			public PropertyMacro(DrawingDocument document, float width, float height)
				: base(document, width, height)
			{
			}
		}
	}
}
