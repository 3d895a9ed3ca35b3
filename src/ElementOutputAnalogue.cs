/*
 * Models a device output element whose pin is either Discret or analogue, together with the device
 * configuration parameters POU, out.m, tHP and t.L that follow from its settings. The nested
 * PropertyOutputAnalogue holds the editable output type, discrete mode and PWM timing values. Its
 * setters retype the output port and the element's output variable info and copy the new values
 * into the element's Parameter objects, so property edits and device parameters stay in step.
 * Create and FromSnapshot both build the output variable info and the property before
 * initializing, then sync the parameters, and CreateSnapshot writes the same state back out.
 * GetConfigurationParameters and ValidateParameters expose those parameters and check them against
 * a device connection.
 */
using Nevron.Collections;
using Nevron.Diagram;
using Nevron.Filters;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.TypeConverters;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace ProgramRelayFBD
{
    [Serializable]
    public class ElementOutputAnalogue : ElementOutput, IConfigurationParameters
    {
		public ElementOutputAnalogue() {}
		/// <summary>
		/// All four parameters share indexAnaloqueOutput as their index, while indexOutput, the
		/// pin's own position, goes separately to the base.
		/// </summary>
		protected ElementOutputAnalogue(string title, string description, int indexOutput, int indexAnaloqueOutput, NPointF pointTopLeft, ProgramRelayFBD.Factories.ElementBaseDirector buildDirector,
			int orderExecution = -1)
            : base(title, description, indexOutput, pointTopLeft, buildDirector, orderExecution)
        {
            indexAnaloque = indexAnaloqueOutput;
			pou = new Parameter("POU", typeof(TypeOutputEnum),
				indexAnaloqueOutput, Resources.String278, false);

            out_m = new Parameter("out.m", typeof(ModeDiscreteOutput), indexAnaloqueOutput, Resources.String280, false);
			thp = new Parameter("tHP", typeof(ushort), indexAnaloqueOutput, Resources.String285, false);
			t_L = new Parameter("t.L", typeof(ushort), indexAnaloqueOutput, Resources.String286, false);
		}

		protected ElementOutputAnalogue(InOutDescription outputDescription, int indexOutput, int indexAnaloqueOutput, NPointF pointTopLeft, ProgramRelayFBD.Factories.ElementBaseDirector buildDirector)
			: this(outputDescription.Title, outputDescription.Description, indexOutput, indexAnaloqueOutput, pointTopLeft, buildDirector) { }

		/// <summary>
		/// Mirrors the main constructor, but takes the parameter index from the snapshot and resets
		/// defaultValue to 0.
		/// </summary>
		private ElementOutputAnalogue(ElementOutputAnalogSnapshot snapshot, ProgramRelayFBD.Factories.ElementBaseDirector buildDirector)
			: base(snapshot.ElementOutputSnapshot, buildDirector)
		{
			defaultValue = 0;
			indexAnaloque = snapshot.ParameterIndex;
			pou = new Parameter("POU", typeof(TypeOutputEnum), indexAnaloque, Resources.String278, false);
			out_m = new Parameter("out.m", typeof(ModeDiscreteOutput), indexAnaloque, Resources.String280, false);
			thp = new Parameter("tHP", typeof(ushort), indexAnaloque, Resources.String285, false);
			t_L = new Parameter("t.L", typeof(ushort), indexAnaloque, Resources.String286, false);
		}

		/// <summary>
		/// Order matters here. _outputVariableInfo must exist before any property setter reaches
		/// SetTypePort, which writes its TypeVariable, and UpdateParameterValues needs both the
		/// parameters from the constructor and the finished property.
		/// </summary>
		public static ElementOutputAnalogue Create(InOutDescription outputDescription, int indexOutput, int indexAnaloqueOutput, NPointF pointTopLeft,
			ProgramRelayFBD.Factories.ElementBaseDirector buildDirector)
		{
			var element = new ElementOutputAnalogue(outputDescription, indexOutput, indexAnaloqueOutput, pointTopLeft, buildDirector) { defaultValue = 0 };
			var property = new PropertyOutputAnalogue(element, outputDescription);
			// A Digital description starts as OutputType Discret and any other as Analogue, and
			// Analogue always maps to AnalogueSignedInteger32.
			element._outputVariableInfo = element.CreateOutputVariableInfo(PropertyOutputAnalogue.GetVariableType(property.OutputType, property.TypeDiscrete));
			element.property = property;
			element.Initialize(null);
			element.UpdateParameterValues(property);
			return element;
		}

        internal static ElementOutputAnalogue FromSnapshot(ElementOutputAnalogSnapshot snapshot)
		{
			// The director is built for the saved pin type, so an output saved as Discret in PWM
			// mode comes back with an AnalogueSignedInteger32 pin.
			var outputType = PropertyOutputAnalogue.GetVariableType(snapshot.OutputType, snapshot.DiscreteModeType);
			var director = new Factories.ElementBuilders.InputOutputDirector(Factories.ElementBuilder.Instance, ElementBlock.FontName,
				snapshot.ElementOutputSnapshot.ElementSnapshot.FontSize, outputType, null, 10);
			var element = new ElementOutputAnalogue(snapshot, director);
			var property = new PropertyOutputAnalogue(element, snapshot);
			element._outputVariableInfo = element.CreateOutputVariableInfo(outputType);
			element.property = property;
			element.InitializeBySnapshot(snapshot.ElementOutputSnapshot.ElementSnapshot);
			element.UpdateParameterValues(property);
			return element;
		}

		/// <summary>
		/// PWM values are saved as ushort, and Convert.ToUInt16 throws OverflowException for a
		/// value outside 0..65535; the ValuePropertyEx objects built in this class carry that same
		/// range.
		/// </summary>
		internal ElementOutputAnalogSnapshot CreateSnapshot()
		{
			var prop = (PropertyOutputAnalogue)property;
			return new ElementOutputAnalogSnapshot(
				new ElementOutputSnapshot(CreateElementSnapshot(), indexOutput, orderExecution),
				indexAnaloque, prop.OutputType, prop.TypeDiscrete, Convert.ToUInt16(prop.PeriodPwm.Value), Convert.ToUInt16(prop.MinimumImpulsePwm.Value), orderExecution
				);
		}

		/// <summary>
		/// Only Discret outputs report parameters: PWM mode yields out.m, tHP and t.L, any other
		/// discrete mode yields only out.m, and Analogue yields an empty array. POU is never
		/// returned here and is only checked in ValidateParameters.
		/// </summary>
		public IEnumerable<IParameter> GetConfigurationParameters()
		{
			var prop = (PropertyOutputAnalogue)Property;
			if (prop.OutputType != TypeInputEnum.Discret)
			{
				return new Parameter[] { };
			}

            return prop.TypeDiscrete == ModeDiscreteOutput.PWM ? 
			new[]
			{
				out_m,
				thp,
				t_L
			}
			: new[] { out_m };

        }

        /// <summary>
        /// Checks POU on the device: an Analogue output accepts "2" or "1", a Discret one only "0",
        /// and any other OutputType throws ArgumentOutOfRangeException.
        /// </summary>
        public void ValidateParameters(IDeviceCommunication deviceCommunication)
        {
			switch (((PropertyOutputAnalogue)Property).OutputType)
			{
				case TypeInputEnum.Analogue:
					deviceCommunication.CheckParameterValue(pou, new[] { 2.ToString(), 1.ToString() }, Resources.String284);
					break;
				case TypeInputEnum.Discret:
					deviceCommunication.CheckParameterValue(pou, new[] { 0.ToString() }, Resources.String284);
					break;
				default:
					throw new ArgumentOutOfRangeException("");
			}
		}

		/// <summary>
		/// Rebuilds the output variable info from the deserialized property, so property must
		/// already be restored when this runs.
		/// </summary>
		protected override void OnDeserialized()
		{
			var prop = (PropertyOutputAnalogue)property;
			_outputVariableInfo = CreateOutputVariableInfo(PropertyOutputAnalogue.GetVariableType(prop.OutputType, prop.TypeDiscrete));
		}

		private BaseVariableInfo CreateOutputVariableInfo(VariableType variableType) =>
			new OutputVariableInfo(indexOutput)
			{
				NameVariable = title,
				TypeVariable = variableType
			};

		/// <summary>
		/// Обновление параметров устройств, в соответствии со значениями свойств элемента
		/// </summary>
		private void UpdateParameterValues(PropertyOutputAnalogue pr)
		{
			// out.m holds the enum's numeric value as text (format "D"), not its name, while tHP
			// and t.L take the ValuePropertyEx text.
			out_m.Value = Enum.Format(typeof(ModeDiscreteOutput), pr.TypeDiscrete, "D");
			thp.Value = pr.PeriodPwm.ToString();
			t_L.Value = pr.MinimumImpulsePwm.ToString();
		}

		[Serializable]
		public class PropertyOutputAnalogue : PropertyElement
		{
			public PropertyOutputAnalogue() {}
			public PropertyOutputAnalogue(Element element, InOutDescription outputDescription)
				: base(element, (string)null)
			{
				// A Digital pin starts as Discret and any other as Analogue. The PWM period
				// defaults to 1000 and the minimum impulse to 50, both bounded to 0..65535.
				outputType = outputDescription.PinType == InOutPinType.Digital ? TypeInputEnum.Discret : TypeInputEnum.Analogue;

				periodPwm = new ValuePropertyEx(Convert.ToUInt16(1000), Convert.ToUInt16(0), Convert.ToUInt16(65535));
				minImpulsePwm = new ValuePropertyEx(Convert.ToUInt16(50), Convert.ToUInt16(0), Convert.ToUInt16(65535));
			}

			/// <summary>
			/// Restores the type, discrete mode and PWM values from the snapshot, with the same
			/// 0..65535 bounds as a new element.
			/// </summary>
			internal PropertyOutputAnalogue(ElementOutputAnalogue element, ElementOutputAnalogSnapshot elementSnapshot)
				: base(element, elementSnapshot.ElementOutputSnapshot.ElementSnapshot)
			{
				outputType = elementSnapshot.OutputType;
				typeDiscrete = elementSnapshot.DiscreteModeType;
				periodPwm = new ValuePropertyEx(elementSnapshot.PwmPeriod, Convert.ToUInt16(0), Convert.ToUInt16(65535));
				minImpulsePwm = new ValuePropertyEx(elementSnapshot.PwmMinImpulse, Convert.ToUInt16(0), Convert.ToUInt16(65535));
			}

			private TypeInputEnum outputType = TypeInputEnum.Discret;
			[MyCategory("String55")]
			[MyDisplayName("String281")]
			[MyDescription("String333")]
			[TypeConverter(typeof(EnumTypeStandartValuesConverter))]
			[RefreshProperties(RefreshProperties.All)]
			[Owen.ProgrammableRelay.Attributes.DeviceBrowsable]
			public TypeInputEnum OutputType
			{
				get => outputType;
				// The port is retyped first, and if SetTypePort refuses because the output is
				// wired, nothing changes. OnPropertyVariableTypeChanging receives the old value
				// after the field has already been updated.
				set
				{
					TypeInputEnum currentValue = outputType;
					if (!SetTypePort(value, typeDiscrete))
                        return;

                    outputType = value;
                    OnPropertyChanged(nameof(OutputType));
					OnPropertyVariableTypeChanging(nameof(OutputType), currentValue);
				}
			}

			/// <summary>
			/// By the ComponentModel ShouldSerialize convention, returning false makes the property
			/// grid treat the value as a default, so it is not shown in bold.
			/// </summary>
			private bool ShouldSerializeOutputType() => false;

			private ModeDiscreteOutput typeDiscrete;
			[MyCategory("String55")]
			[MyDisplayName("String282")]
			[MyDescription("String280")]
			[TypeConverter(typeof(EnumTypeStandartValuesConverter))]
			[RefreshProperties(RefreshProperties.All)]
			[ModeLead(TypeInputEnum.Discret)]
			public ModeDiscreteOutput TypeDiscrete
			{
				get => typeDiscrete;
                // Uses the same guard as OutputType, and on success also writes the mode's numeric
                // text into out.m so the device parameter matches.
                set
                {
                    ModeDiscreteOutput currentValue = typeDiscrete;
                    if (!SetTypePort(outputType, value))
                        return;

                    typeDiscrete = value;
					((ElementOutputAnalogue)ParentElement).out_m.Value = Enum.Format(typeof(ModeDiscreteOutput), value, "D");
                    OnPropertyVariableTypeChanging(nameof(TypeDiscrete), currentValue);
                }
			}

            private bool ShouldSerializeTypeDiscrete() => false;

			private ValuePropertyEx periodPwm;
			[MyCategory("String55")]
			[MyDisplayName("String285")]
			[MyDescription("String338")]
			[TypeConverter(typeof(ValueTypeConverter))]
			[ModeLead(TypeInputEnum.Discret)]
			[DiscreteOutput(ModeDiscreteOutput.PWM)]
			public ValuePropertyEx PeriodPwm
			{
				get => periodPwm;
				// Any new value is accepted without checking, and its text is copied into the
				// element's tHP parameter.
				set
				{
					periodPwm = value;
					((ElementOutputAnalogue)ParentElement).thp.Value = value.ToString();
				}
			}

			private bool ShouldSerializePeriodPwm() => false;

			private ValuePropertyEx minImpulsePwm;
			[MyCategory("String55")]
			[MyDisplayName("String286")]
			[MyDescription("String339")]
			[TypeConverter(typeof(ValueTypeConverter))]
			[ModeLead(TypeInputEnum.Discret)]
			[DiscreteOutput(ModeDiscreteOutput.PWM)]
			public ValuePropertyEx MinimumImpulsePwm
			{
				get => minImpulsePwm;
				// Any new value is accepted without checking, and its text is copied into the
				// element's t.L parameter.
				set
				{
					minImpulsePwm = value;
					((ElementOutputAnalogue)ParentElement).t_L.Value = value.ToString();
				}
			}

			private bool ShouldSerializeMinimumImpulsePwm() => false;

            /// <summary>
            /// Both type setters share this guard. It throws InvalidOperationException when the
            /// element has no port and treats child 0 as the output. If anything is plugged into
            /// that output, it warns the user with a message box and returns false, so the type can
            /// only change on an unconnected output. Otherwise it sets both the port line type and
            /// the element's output variable type to the new type.
            /// </summary>
            private bool SetTypePort(TypeInputEnum typeOutput, ModeDiscreteOutput typeDiscrete)
			{
				NPortCollection ports = element.Ports;
				if (ports == null || ports.ChildrenCount(null) <= 0)
					throw new InvalidOperationException(Resources.ElementDoesNotHavePort);

				NPort output = (NPort)ports.GetChildAt(0);
				if (output.Plugs != null && output.Plugs.Count > 0)
				{
					MessageBoxEx.Show(Resources.String198, Resources.String160, icon: OwenSystemImages.Exclamation);
					return false;
				}

				var variableType = GetVariableType(typeOutput, typeDiscrete);
				((PortConnection)output).TypeLine = variableType;

				((ElementOutputAnalogue)element)._outputVariableInfo.TypeVariable = variableType;
				return true;
			}
			/// <summary>
			/// Only a Discret output in Discret mode gives VariableType.Discret. Discret with PWM
			/// or any other mode, and every Analogue output, give AnalogueSignedInteger32.
			/// </summary>
			internal static VariableType GetVariableType(TypeInputEnum outputType, ModeDiscreteOutput typeDiscreteMode)
				=> outputType == TypeInputEnum.Discret && typeDiscreteMode == ModeDiscreteOutput.Discret
					? VariableType.Discret
					: VariableType.AnalogueSignedInteger32;

			/// <summary>
			/// Hides a property whose ModeLead does not match the current OutputType or whose
			/// DiscreteOutput mode does not match TypeDiscrete, so PeriodPwm shows only for
			/// OutputType Discret with TypeDiscrete PWM. RefreshProperties.All on the two type
			/// properties makes the grid check this again after they change.
			/// </summary>
			internal sealed override bool IsBrowsableProperty(PropertyInfo prInfo)
			{
				var leadInfo = (ModeLeadAttribute)Attribute.GetCustomAttribute(prInfo, typeof(ModeLeadAttribute));
				var modeInfo = (DiscreteOutputAttribute)Attribute.GetCustomAttribute(prInfo, typeof(DiscreteOutputAttribute));

				return base.IsBrowsableProperty(prInfo) &&
				(leadInfo == null || leadInfo.TypeLead == OutputType) &&
				(modeInfo == null || modeInfo.Value == TypeDiscrete);
			}
		}

        #region parameters
        /// <summary>
        /// These device parameters are kept in step with the property: POU is only validated, while
        /// the others are also reported by GetConfigurationParameters.
        /// </summary>
        private Parameter pou;

		private Parameter out_m;

        private Parameter thp;

		private Parameter t_L;

		/// <summary>
		/// Index shared by all four parameters and saved as ParameterIndex in the snapshot.
		/// </summary>
		private int indexAnaloque;
		public int IndexAnaloque => indexAnaloque;

        #endregion	
	}
}
