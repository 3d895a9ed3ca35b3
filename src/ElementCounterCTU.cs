/*
 * Counter block that writes its own sequence of blocks into the program instead of handing the
 * block to a builder, and runs each one in the simulator right after adding it. It keeps one
 * internal Int variable per build. PreBuilding marks it unallocated, the first BuildToProgram
 * allocates it, and the sequence loads it at the start and stores into it at the end. The count
 * comes from its own nested PropertyElementCT, which has no retain flag, so CreateSnapshot always
 * writes false for retain. The pin and count text otherwise work as in the other counter elements.
 */
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Nevron.Serialization;
using Nevron.UI.WinForm.Controls;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.Factories;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

namespace ProgramRelayFBD
{
	#region Класс ElementCounterCTU
	[Serializable]
	public class ElementCounterCTU : ElementBlock, ISimulationIO, IPreBuilding
	{
		/// <summary>
		/// Only touched by CreateNonSerializedObjects, which renames it when deserialization has
		/// filled it in.
		/// </summary>
		[Obsolete]
		protected AutoTextPrimitive textPrimitiveN = null;

		/// <summary>
		/// Simulation pin: CreateValueShapes creates it and DeinitializeIO clears it, so users copy
		/// it to a local and null-check it.
		/// </summary>
		[NonSerialized]
		private ShapeValue shapeCount = null;

		/// <summary>
		/// Index of the internal variable, where -1 means not yet allocated in this build. It is
		/// not serialized, so it reads 0 until PreBuilding sets it.
		/// </summary>
		[NonSerialized]
        private int _indexVariable;

		#region Конструкторы
		public ElementCounterCTU() : base()
		{
		}
		/// <summary>
		/// New-element path: FB.CTCFB block type and a count of 0.
		/// </summary>
		public ElementCounterCTU(string title, ElementBaseDirector buildDirector)
			: base(title, buildDirector, new NPointF(0f, 0f), false, FB.CTCFB)
		{
			this.descriptor = Properties.Resources.String73;
			this.groupName = Properties.Resources.String72;
			this.property = new PropertyElementCT(this);
		}
		/// <summary>
		/// Restores only the count; the snapshot's retain flag is not read by this property class.
		/// </summary>
		ElementCounterCTU(ElementCounterCtSnapshot snapshot, ElementBaseDirector buildDirector)
			: base(snapshot.ElementBlockSnapshot, buildDirector)
		{
			this.groupName = Properties.Resources.String72;
			this.property = new PropertyElementCT(this, snapshot);
		}
		internal static ElementCounterCTU FromSnapshot(ElementCounterCtSnapshot snapshot)
		{
			var result = new ElementCounterCTU(snapshot, FunctionalBlocksDirector.From<ElementCounterCTU>());
			result.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
			return result;
		}
		/// <summary>
		/// Passes false for retain because this element's property has no retain setting.
		/// </summary>
		public ElementCounterCtSnapshot CreateSnapshot()
		{
			var property = (PropertyElementCT)this.property;
			return new ElementCounterCtSnapshot(this.CreateElementBlockSnapshot(), false, Convert.ToSingle(property.Count.Value));
		}
		#endregion Конструкторы

		/// <summary>
		/// Same hidden 4-unit pin below the main primitive as the other counters; SimulationOutput
		/// reveals it.
		/// </summary>
		internal override void CreateValueShapes(NNodeList shapes, DomainLayer.Simulation.FormatValue formatValue, INServiceProvider serviceProvider)
		{
			base.CreateValueShapes(shapes, formatValue, serviceProvider);

			var mainPrimitive = this.GetMainPrimitiveWidth();
            var input = new NRectangleF(mainPrimitive.X, mainPrimitive.Bottom, mainPrimitive.Width, 4f);
			this.shapeCount = this.CreatePinShape(input, Color.OrangeRed, Owen.ProgrammableRelay.VariableType.Dint, formatValue, serviceProvider);
			this.shapeCount.Style.FillStyle = new NColorFillStyle(Color.Transparent);
			this.shapeCount.AlignmentValue = System.Windows.Forms.HorizontalAlignment.Left;
			this.shapeCount.Visible = false;
			shapes.Add(this.shapeCount);
		}

		#region Методы
		/// <summary>
		/// Pushes the count into the text primitive once the element is in a view hosted by an
		/// IFormView.
		/// </summary>
		public override async Task OnInsertedElement(DomainLayer.SchemeModels.Elements.IInitializeElementService initializeElementService)
		{
			await base.OnInsertedElement(initializeElementService).WithAggregatedExceptions();

            IFormView mainView = this.Drawing?.GetMainView()?.GetParents().OfType<IFormView>().FirstOrDefault();
            if (mainView is not null)
				this.Property.OnPropertyChanged(mainView);
		}
		/// <summary>
		/// Uses an ordinal comparison to decide whether a deserialized legacy primitive needs the
		/// lookup name restored.
		/// </summary>
		public override void CreateNonSerializedObjects()
		{
			base.CreateNonSerializedObjects();

			if (this.textPrimitiveN is not null && !string.Equals(this.textPrimitiveN.Name, "textPrimitiveN", StringComparison.Ordinal))
				this.textPrimitiveN.Name = "textPrimitiveN";
		}

		public override void SimulationOutput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
		{
			var shape = this.shapeCount;
			if (shape is not null)
            {
                context.Post(() => shape.Visible = true);
			}

			base.SimulationOutput(program, compiler, context);
		}
		/// <summary>
		/// Emits each block and then immediately runs its simulator routine, so the simulator's
		/// state follows the emitted code step by step. Reordering, adding or removing a block
		/// changes both.
		/// </summary>
		protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
		{
            program.AddFunctionalBlockToCode(FB.F2);
            Simulator.Methods.Blocks[FB.F2](program, null);

			BaseVariable? valueToLoad;
			// The first build after PreBuilding allocates the next free index as an internal Int
			// variable, and later builds in the same pass reuse it through GetVariable.
			if (this._indexVariable is -1)
			{
				this._indexVariable = program.GetNextIndexVariable();
                valueToLoad = program.CreateVariable(this._indexVariable, Owen.ProgrammableRelay.VariableType.Int, Owen.ProgrammableRelay.StorageType.Internal);
			}
			else
			{
				valueToLoad = program.GetVariable(this._indexVariable);
			}

			program.AddVariableBlockToCode(valueToLoad.Id, FB.LD);
            Simulator.Methods.Blocks[FB.LD](program, valueToLoad);

			program.AddFunctionalBlockToCode(FB.RC);
			Simulator.Methods.Blocks[FB.RC](program, null);

            program.AddFunctionalBlockToCode(FB.CTU);
            Simulator.Methods.Blocks[FB.CTU](program, null);

            program.AddFunctionalBlockToCode(FB.F2);
			Simulator.Methods.Blocks[FB.F2](program, null);

			// Emits the four bytes of Int32 0 as a constant block.
			var constantArray = BitConverter.GetBytes(0);
			program.AddConstantBlockToCode(constantArray);
            Simulator.Methods.Blocks[FB.ConstantBlock](program, constantArray);

            program.AddFunctionalBlockToCode(FB.F2);
			Simulator.Methods.Blocks[FB.F2](program, null);

            // Creates this element's CTCFB instance and sets RV to 0 before adding it to the code.
            var program_instance = program.CreateBlockInstance(this, FB.CTCFB);
            program_instance.SetValue("RV", 0);
            program.AddFunctionalBlockToCode(program_instance);
            Simulator.Methods.Blocks[FB.CTCFB](program, program_instance.Instance);

			// Posts the instance's third variable as the pin text, for example "T = 3".
			var shape = this.shapeCount;
			if (shape is not null)
			{
				var variables = program_instance.GetVariables();
				context.Post(() => shape.SetNewText(string.Format("T = {0}", variables[2].ValueSimulator)));
			}

			// Converts the count to Int32 and emits its four bytes as a constant; a count of 10
			// becomes the bytes of Int32 10, ahead of the GE block.
			constantArray = BitConverter.GetBytes(Convert.ToInt32(((IValueElementCounter)this.Property).Count.Value));
			program.AddConstantBlockToCode(constantArray);
            Simulator.Methods.Blocks[FB.ConstantBlock](program, constantArray);

			program.AddFunctionalBlockToCode(FB.GE);
			Simulator.Methods.Blocks[FB.GE](program, null);

			program.AddFunctionalBlockToCode(FB.STN);
			Simulator.Methods.Blocks[FB.STN](program, null);

			// The closing ST targets the same variable id that the leading LD loads.
			program.AddVariableBlockToCode(valueToLoad.Id, FB.ST);
			Simulator.Methods.Blocks[FB.ST](program, valueToLoad);
		}
		public void InitializeIO(DomainLayer.Compilers.BaseCompiler compiler)
		{
		}
		/// <summary>
		/// Dropping the pin makes later SimulationOutput and BuildToProgram calls skip their UI
		/// posts.
		/// </summary>
		public void DeinitializeIO()
		{
			this.shapeCount = null;
		}
		public void ResetIO(DomainLayer.Compilers.BaseCompiler compiler)
		{
		}
		
		/// <summary>
		/// Must run before BuildToProgram in each build, so that the next build allocates a fresh
		/// internal variable instead of reusing index 0 or a stale one.
		/// </summary>
		public void PreBuilding()
		{
			this._indexVariable = -1;
		}
		#endregion Методы

		internal AutoTextPrimitive GetFinalValuePrimitive()
			=> ((AutoTextPrimitive)this.Primitives.GetChildByName("textPrimitiveN"));

		#region Класс PropertyElementCT
		/// <summary>
		/// Count-only settings object for ElementCounterCTU; it exposes no retain flag.
		/// </summary>
		[Serializable]
		internal class PropertyElementCT : PropertyElement, IValueElementCounter
		{
			private ValueProperty count = null;

			#region Свойства
			[MyCategory("String55")]
			[MyDisplayName("String74")]
			[MyDescription("String75")]
			[TypeConverter(typeof(ValueTypeConverter))]
			public ValueProperty Count
			{
				get { return this.count; }
                set
                {
                    this.count = value;
                }
			}
            /// <summary>
            /// Returning false makes the component model report the count as not needing to be
            /// persisted.
            /// </summary>
            private bool ShouldSerializeCount() => false;
            #endregion Свойства

            #region Конструкторы
            public PropertyElementCT() : base()
			{
			}
			/// <summary>
			/// A new element starts with a count of 0.
			/// </summary>
			internal PropertyElementCT(Element element)
				: base(element, (string)null)
			{
				this.count = new ValueProperty(0f, 0f, Convert.ToSingle(ushort.MaxValue));
			}
			/// <summary>
			/// Restores the count from the snapshot's FinalValue.
			/// </summary>
			internal PropertyElementCT(Element element, ElementCounterCtSnapshot elementSnapshot)
				: base(element, elementSnapshot.ElementBlockSnapshot.ElementSnapshot)
			{
				this.count = new ValueProperty(elementSnapshot.FinalValue, 0f, Convert.ToSingle(ushort.MaxValue));
			}
			#endregion Конструкторы

			/// <summary>
			/// Casts the parent directly, so this object must belong to an ElementCounterCTU (any
			/// other parent throws InvalidCastException); it then writes the count into that
			/// element's text primitive.
			/// </summary>
			public override void OnPropertyChanged(IFormView mainForm)
			{
				((ElementCounterCTU)this.ParentElement).GetFinalValuePrimitive().Text = this.Count.ToString();
				base.OnPropertyChanged(mainForm);
			}
			/// <summary>
			/// Clones count separately so the copy gets its own ValueProperty.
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
	#endregion Класс ElementCounterCTU
}
