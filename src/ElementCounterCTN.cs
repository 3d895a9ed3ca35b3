/*
 * Counter block typed FB.CTCFB that reuses ElementCounterCT.PropertyElementCT and
 * ElementCounterCtSnapshot. Its count, retain flag, snapshot round trip, builder queries and
 * simulation pin therefore work as in ElementCounterCT. It differs in its descriptor resource, in
 * being unsealed, and in reporting four variable-name slots of which only the last is named. The
 * literal "textPrimitiveN" in GetFinalValuePrimitive and CreateNonSerializedObjects must match,
 * because the shared property class updates the count text through that lookup.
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
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

namespace ProgramRelayFBD
{
	#region Класс ElementCounterCTN
	[Serializable]
	public class ElementCounterCTN : ElementBlock, ISimulationIO, IBuilderContract
	{
		[Obsolete]
		protected AutoTextPrimitive textPrimitiveN = null;

		[NonSerialized]
		private ShapeValue _shapeCount = null;

		/// <summary>
		/// Both lists are static, so every ElementCounterCTN shares them; each getter builds its
		/// list on first use.
		/// </summary>
		[NonSerialized]
		static List<string> _loadVariableFbNames = null!;
		[NonSerialized]
		static List<string> listNameVariableFB = null!;

		/// <summary>
		/// Four entries, three empty strings and then String74, so the named entry sits at index 3.
		/// The first call builds the list and caches it for all instances.
		/// </summary>
		public override List<string> StoreVariableFbNames
		{
			get
			{
				var result = listNameVariableFB;
				if (result is null)
				{
					result = new List<string>();
					result.Add(string.Empty);
					result.Add(string.Empty);
					result.Add(string.Empty);
					result.Add(Properties.Resources.String74);
					listNameVariableFB = result;
				}
				return result;
			}
		}

		/// <summary>
		/// Same four-entry layout as StoreVariableFbNames, cached in a separate list.
		/// </summary>
		public override List<string> LoadVariableFbNames
		{
			get
			{
				var result = _loadVariableFbNames;
				if (result is null)
				{
					result = new List<string>();
					result.Add(string.Empty);
					result.Add(string.Empty);
					result.Add(string.Empty);
					result.Add(Properties.Resources.String74);
					_loadVariableFbNames = result;
				}
				return result;
			}
		}
		#region Конструкторы
		public ElementCounterCTN() : base()
		{
		}
		/// <summary>
		/// New-element path: FB.CTCFB block type, with a count of 0 and retain off through the
		/// shared property class.
		/// </summary>
		public ElementCounterCTN(string title, ElementBaseDirector buildDirector)
			: base(title, buildDirector, new NPointF(0f, 0f), false, FB.CTCFB)
		{
			this.descriptor = Properties.Resources.String76;

			this.groupName = Properties.Resources.String72;

			this.property = new ElementCounterCT.PropertyElementCT(this);
		}
		/// <summary>
		/// Restores count and retain from the snapshot; no descriptor is set on this path.
		/// </summary>
		ElementCounterCTN(ElementCounterCtSnapshot snapshot, ElementBaseDirector buildDirector)
			: base(snapshot.ElementBlockSnapshot, buildDirector)
		{
			this.groupName = Properties.Resources.String72;

			this.property = new ElementCounterCT.PropertyElementCT(this, snapshot);
		}
		/// <summary>
		/// Same two-step restore as ElementCounterCT.FromSnapshot, using this type's director.
		/// </summary>
		internal static ElementCounterCTN FromSnapshot(ElementCounterCtSnapshot snapshot)
		{
			var result = new ElementCounterCTN(snapshot, FunctionalBlocksDirector.From<ElementCounterCTN>());
			result.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
			return result;
		}
		/// <summary>
		/// The cast relies on both constructors installing the shared property class.
		/// </summary>
		public ElementCounterCtSnapshot CreateSnapshot()
		{
			var property = (ElementCounterCT.PropertyElementCT)this.property;
			return new ElementCounterCtSnapshot(this.CreateElementBlockSnapshot(), property.IsUseRetain, Convert.ToSingle(property.Count.Value));
		}
		#endregion Конструкторы


		/// <summary>
		/// Same hidden 4-unit pin below the main primitive as in ElementCounterCT, revealed later
		/// by SimulationOutput.
		/// </summary>
		internal override void CreateValueShapes(NNodeList shapes, DomainLayer.Simulation.FormatValue formatValue, INServiceProvider serviceProvider)
		{
			base.CreateValueShapes(shapes, formatValue, serviceProvider);

			var mainPrimitive = this.GetMainPrimitiveWidth();
            var input = new NRectangleF(mainPrimitive.X, mainPrimitive.Bottom, mainPrimitive.Width, 4f);
			this._shapeCount = this.CreatePinShape(input, Color.OrangeRed, Owen.ProgrammableRelay.VariableType.Dint, formatValue, serviceProvider);
			this._shapeCount.Style.FillStyle = new NColorFillStyle(Color.Transparent);
			this._shapeCount.AlignmentValue = System.Windows.Forms.HorizontalAlignment.Left;
			this._shapeCount.Visible = false;
			shapes.Add(this._shapeCount);
		}

		/// <summary>
		/// Renames a deserialized legacy primitive to the name GetFinalValuePrimitive searches for.
		/// </summary>
		public override void CreateNonSerializedObjects()
		{
			base.CreateNonSerializedObjects();

			if (this.textPrimitiveN != null && this.textPrimitiveN.Name != "textPrimitiveN")
				this.textPrimitiveN.Name = "textPrimitiveN";
		}

		#region Методы
		/// <summary>
		/// Once the element sits in a view hosted by an IFormView, pushes the count into the text
		/// primitive through the shared property class.
		/// </summary>
		public override async Task OnInsertedElement(DomainLayer.SchemeModels.Elements.IInitializeElementService initializeElementService)
		{
			await base.OnInsertedElement(initializeElementService).WithAggregatedExceptions();

			IFormView mainView = this.Drawing?.GetMainView()?.GetParents().OfType<IFormView>().FirstOrDefault();
			if (mainView != null)
				this.Property.OnPropertyChanged(mainView);
		}
		/// <summary>
		/// Shows the pin through the context; the local copy protects the posted lambda from a
		/// later DeinitializeIO.
		/// </summary>
		public override void SimulationOutput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
		{
			var shapeCount = this._shapeCount;
			if (shapeCount != null)
				context.Post(() => shapeCount.Visible = true);

			base.SimulationOutput(program, compiler, context);
		}
		/// <summary>
		/// Creates the block instance through the builder registered for this type and steps the
		/// simulator routine on it. It then posts the third variable's simulator value as "T =
		/// value".
		/// </summary>
		protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
		{
            var builder = BuilderFactory.Builders[this.typeFB](program, this);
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
		/// Clearing the pin makes later output and build calls skip their UI posts.
		/// </summary>
		public void DeinitializeIO()
		{
			this._shapeCount = null;
		}
		public void ResetIO(DomainLayer.Compilers.BaseCompiler compiler)
		{
		}
        /// <summary>
        /// Reads the shared property object by ExternalProperty name; any other name throws
        /// NotSupportedException.
        /// </summary>
        public object GetValueToBuilder(string nameProperty, IProgram program)
        {
            switch (nameProperty)
            {
                case "Value":
                    return ((ElementCounterCT.PropertyElementCT)this.property).Count.Value;
                case "IsUseRetain":
                    return ((ElementCounterCT.PropertyElementCT)this.property).IsUseRetain;
                default:
                    throw new NotSupportedException(string.Format(Properties.Resources.String473, nameProperty));
            }
        }

        public int IdFB => (int)this.TypeFB;
		#endregion Методы

		internal AutoTextPrimitive GetFinalValuePrimitive()
			=> ((AutoTextPrimitive)this.Primitives.GetChildByName("textPrimitiveN"));

	}
	#endregion Класс ElementCounterCTN
}
