/*
 * Defines a counter block for the diagram editor whose settings are a count (a ValueProperty built
 * from 0 and ushort.MaxValue) and a retain flag, both held by the nested PropertyElementCT. An
 * element is built either from a title and director or from an ElementCounterCtSnapshot, and
 * CreateSnapshot writes the same two settings back, so both paths must stay in step. When the
 * element is inserted, or a property changes, the count is copied into the text primitive named by
 * NAME_N. For simulation, CreateValueShapes adds a hidden value pin. SimulationOutput shows it,
 * BuildToProgram refreshes its text each time it runs, and DeinitializeIO detaches it.
 */
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Nevron.Serialization;
using Nevron.UI.WinForm.Controls;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.Factories;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

namespace ProgramRelayFBD
{
	#region Класс ElementCounterCT
	[Serializable]
	public sealed class ElementCounterCT : ElementBlock, ISimulationIO, IBuilderContract
	{
		/// <summary>
		/// Name that GetFinalValuePrimitive searches for among Primitives;
		/// CreateNonSerializedObjects forces a loaded legacy primitive to carry it.
		/// </summary>
		internal const string NAME_N = "textPrimitiveN";

		/// <summary>
		/// Only read by CreateNonSerializedObjects, which renames it when deserialization has
		/// filled it in.
		/// </summary>
		[Obsolete]
		private AutoTextPrimitive textPrimitiveN = null;

		/// <summary>
		/// Value pin for simulation, not serialized: CreateValueShapes creates it and
		/// DeinitializeIO clears it, so every user copies it to a local and checks for null first.
		/// </summary>
		[NonSerialized]
		private ShapeValue _shapeCount = null;

		#region Свойства
		/// <summary>
		/// Static, so one cached list serves every ElementCounterCT; LoadVariableFbNames creates it
		/// on first use.
		/// </summary>
		[NonSerialized]
		private static List<string> _loadVariableFbNames = null!;

		/// <summary>
		/// Builds a one-entry list holding the String74 resource on the first call and caches it in
		/// a static field, so all instances get the same list object and any change a caller makes
		/// is seen by all of them.
		/// </summary>
		public override List<string> StoreVariableFbNames
		{
			get
			{
				var result = listNameVariableFB;
				if (result is null)
				{
					result = new List<string>();
					result.Add(Properties.Resources.String74);
					listNameVariableFB = result;
				}
				return result;
			}
		}

		[NonSerialized]
		static List<string> listNameVariableFB = null!;

		/// <summary>
		/// Same single String74 entry as StoreVariableFbNames, but cached in a separate list.
		/// </summary>
		public override List<string> LoadVariableFbNames
		{
			get
			{
				var result = _loadVariableFbNames;
				if (result is null)
				{
					result = new List<string>();
					result.Add(Properties.Resources.String74);
					_loadVariableFbNames = result;
				}
				return result;
			}
		}
		#endregion Свойства

		#region Конструкторы
		public ElementCounterCT() : base()
		{
		}
		/// <summary>
		/// New-element path: passes FB.CTC as the block type and starts with a count of 0 and
		/// retain off through PropertyElementCT(Element).
		/// </summary>
		public ElementCounterCT(string title, ElementBaseDirector buildDirector)
			: base(title, buildDirector, new NPointF(0f, 0f), false, FB.CTC)
		{
			this.descriptor = Properties.Resources.String71;

			this.groupName = Properties.Resources.String72;

			this.property = new PropertyElementCT(this);
		}
		/// <summary>
		/// Restore path: unlike the title constructor it sets no descriptor, and it takes the count
		/// and retain flag from the snapshot.
		/// </summary>
		ElementCounterCT(ElementCounterCtSnapshot snapshot, ElementBaseDirector buildDirector)
			: base(snapshot.ElementBlockSnapshot, buildDirector)
		{
			this.groupName = Properties.Resources.String72;

			this.property = new PropertyElementCT(this, snapshot);
		}
		/// <summary>
		/// Two-step restore: the constructor rebuilds the block and property data using the
		/// director for this type, and InitializeBySnapshot then applies the element-level
		/// snapshot.
		/// </summary>
		internal static ElementCounterCT FromSnapshot(ElementCounterCtSnapshot snapshot)
		{
			var result = new ElementCounterCT(snapshot, FunctionalBlocksDirector.From<ElementCounterCT>());
			result.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
			return result;
		}
		/// <summary>
		/// Inverse of FromSnapshot. The cast holds because both constructors install a
		/// PropertyElementCT, and the count is stored as a float, which the snapshot constructor
		/// reads back as FinalValue.
		/// </summary>
		public ElementCounterCtSnapshot CreateSnapshot()
		{
			var property = (PropertyElementCT)this.property;
			return new ElementCounterCtSnapshot(this.CreateElementBlockSnapshot(), property.IsUseRetain, Convert.ToSingle(property.Count.Value));
		}
		#endregion Конструкторы

		/// <summary>
		/// Adds a pin 4 units high directly below the main primitive and as wide as it, transparent
		/// and left aligned; it stays hidden until SimulationOutput shows it.
		/// </summary>
		internal override void CreateValueShapes(NNodeList shapes, DomainLayer.Simulation.FormatValue formatValue, INServiceProvider serviceProvider)
		{
			base.CreateValueShapes(shapes, formatValue, serviceProvider);

			var mainPrimitive = this.GetMainPrimitiveWidth();
            var input = new NRectangleF(mainPrimitive.X, mainPrimitive.Bottom, mainPrimitive.Width, 4f);
			_shapeCount = CreatePinShape(input, Color.OrangeRed, Owen.ProgrammableRelay.VariableType.Dint, formatValue, serviceProvider);
			_shapeCount.Style.FillStyle = new NColorFillStyle(Color.Transparent);
			_shapeCount.AlignmentValue = System.Windows.Forms.HorizontalAlignment.Left;
			_shapeCount.Visible = false;
			shapes.Add(_shapeCount);
		}

		/// <summary>
		/// Renames a deserialized legacy primitive whose name differs from NAME_N, so later lookups
		/// by name find it.
		/// </summary>
		[Obsolete]
		public override void CreateNonSerializedObjects()
		{
			base.CreateNonSerializedObjects();

			if (this.textPrimitiveN is not null && this.textPrimitiveN.Name != NAME_N)
				this.textPrimitiveN.Name = NAME_N;
		}

		#region Методы
		/// <summary>
		/// After the base insertion, looks for the first IFormView among the main view's parents.
		/// If there is no drawing, view or form, the count text is not refreshed.
		/// </summary>
		public override async Task OnInsertedElement(DomainLayer.SchemeModels.Elements.IInitializeElementService initializeElementService)
		{
			await base.OnInsertedElement(initializeElementService).WithAggregatedExceptions();

            IFormView mainView = this.Drawing?.GetMainView()?.GetParents().OfType<IFormView>().FirstOrDefault();
            if (mainView is not null)
				this.Property.OnPropertyChanged(mainView);
		}
		/// <summary>
		/// Visibility is changed through the context's Post. The local copy keeps the lambda valid
		/// even if DeinitializeIO clears the field before the posted call runs.
		/// </summary>
		public override void SimulationOutput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
		{
			var shapeCount = this._shapeCount;
			if (shapeCount is not null)
				context.Post(() => shapeCount.Visible = true);

			base.SimulationOutput(program, compiler, context);
		}
		/// <summary>
		/// Gets the builder for this block type and runs the matching simulator routine on its
		/// instance. It then posts the simulator value of the instance's third variable as the pin
		/// text; a value of 7 shows "T = 7".
		/// </summary>
		protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
		{
            var builder = BuilderFactory.Builders[typeFB](program, this);
			var program_instance = (FunctionalBlockInstance)builder;
			Simulator.Methods.Blocks[this.TypeFB](program, program_instance.Instance);
			var shapeCount = this._shapeCount;
			if (shapeCount is not null)
			{
				var variables = program_instance.GetVariables();
				context.Post(() => shapeCount.SetNewText($"T = {variables[2].ValueSimulator}"));
			}
		}
		public void InitializeIO(DomainLayer.Compilers.BaseCompiler compiler)
		{
		}
		/// <summary>
		/// With the pin gone, later SimulationOutput and BuildToProgram calls skip their UI posts.
		/// </summary>
		public void DeinitializeIO()
		{
			this._shapeCount = null;
		}
		public void ResetIO(DomainLayer.Compilers.BaseCompiler compiler)
		{
		}
		/// <summary>
		/// Answers builder queries by the names given in the ExternalProperty attributes. Any other
		/// name throws NotSupportedException, with the String473 message formatted with that name.
		/// </summary>
		public object GetValueToBuilder(string nameProperty, IProgram program)
		{
            switch (nameProperty)
            {
                case "Value":
                    return ((PropertyElementCT)this.property).Count.Value;
                case "IsUseRetain":
                    return ((PropertyElementCT)this.property).IsUseRetain;
                default:
                    throw new NotSupportedException(string.Format(Properties.Resources.String473, nameProperty));
            }
		}

		public int IdFB => (int)this.TypeFB;
		#endregion Методы

		/// <summary>
		/// Looks up the count text primitive by NAME_N.
		/// </summary>
		internal AutoTextPrimitive GetFinalValuePrimitive()
			=> ((AutoTextPrimitive)this.Primitives.GetChildByName(NAME_N));

		#region Класс PropertyElementCT
		/// <summary>
		/// Settings object shared by ElementCounterCT and ElementCounterCTN, both of which install
		/// it and cast to it.
		/// </summary>
		[Serializable]
		internal class PropertyElementCT : PropertyElement, IValueElementCounter
		{
			private ValueProperty count = null;
			private bool isUseRetain;

			#region Свойства
			[MyCategory("String55")]
			[MyDisplayName("String264")]
			[MyDescription("String265")]
			[TypeConverter(typeof(BooleanTypeConverter))]
            [BrowsableOfRetain]
            [Owen.General.ExternalProperty("IsUseRetain")]
            public bool IsUseRetain
			{
				get { return this.isUseRetain; }
				set { this.isUseRetain = value; }
			}
			/// <summary>
			/// Returning false makes the component model report the value as not needing to be
			/// persisted.
			/// </summary>
			bool ShouldSerializeIsUseRetain() => 
				false;
			[MyCategory("String55")]
			[MyDisplayName("String74")]
			[MyDescription("String75")]
			[TypeConverter(typeof(ValueTypeConverter))]
			[Owen.General.ExternalProperty("Value")]
			public ValueProperty Count
			{
				get { return this.count; }
                set
                {
                    this.count = value;
                }
			}
			bool ShouldSerializeCount() => false;
			#endregion Свойства

			#region Конструкторы
			public PropertyElementCT() : base()
			{
			}
			/// <summary>
			/// A new element starts with a count of 0 and retain off.
			/// </summary>
			internal PropertyElementCT(Element element)
				: base(element, (string)null)
			{
				this.count = new ValueProperty(0f, 0f, Convert.ToSingle(ushort.MaxValue));
			}
			/// <summary>
			/// Restores the count from FinalValue and the retain flag from the snapshot.
			/// </summary>
			internal PropertyElementCT(Element element, ElementCounterCtSnapshot elementSnapshot)
				: base(element, elementSnapshot.ElementBlockSnapshot.ElementSnapshot)
			{
				this.count = new ValueProperty(elementSnapshot.FinalValue, 0f, Convert.ToSingle(ushort.MaxValue));
				this.IsUseRetain = elementSnapshot.IsUseRetain;
			}
			#endregion Конструкторы
 
			/// <summary>
			/// Writes the count text onto whichever of the two counter types owns this object; any
			/// other parent gets only the base handling.
			/// </summary>
			public override void OnPropertyChanged(IFormView mainForm)
			{
				if (this.ParentElement is ElementCounterCT)
					((ElementCounterCT)this.ParentElement).GetFinalValuePrimitive().Text = this.Count.ToString();
				else if (this.ParentElement is ElementCounterCTN)
					((ElementCounterCTN)this.ParentElement).GetFinalValuePrimitive().Text = this.Count.ToString();

				base.OnPropertyChanged(mainForm);
			}
			/// <summary>
			/// Clones count separately so that the copy gets its own ValueProperty rather than the
			/// original's.
			/// </summary>
			public override object Clone()
			{
				var result = base.Clone() as PropertyElementCT;
				result.count = this.count.Clone() as ValueProperty;
				return result;
			}
		}
		#endregion Класс PropertyElementCT
	}
	#endregion Класс ElementCounterCT
}
