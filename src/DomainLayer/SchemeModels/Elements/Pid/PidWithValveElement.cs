/*
 * Function-block element for a PID controller with a power or valve output. It keeps its tuning
 * parameters in a nested property bag edited in a property grid, turns them into float values for
 * the program builder on request, saves and restores them through snapshot objects, and during a
 * build runs the matching simulator method with a per-element native memory buffer. It is created
 * either from a title and FB type or through FromSnapshot. Both paths allocate the buffer, and
 * OnDeserialized reallocates it because it is not serialized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Nevron.GraphicsCore;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.TypeConverters;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Pid
{
    /// <summary>
    /// Представляет элемент для ПИД-регулятора с управлением задвижкой
    /// </summary>
    [Serializable]
    public sealed class PidWithValveElement : ElementBlock, IBuilderContract
    {
        /// <summary>
        /// Shared by all instances and built on the first read of StoreVariableFbNames; being
        /// static, it is not part of a serialized element.
        /// </summary>
        [NonSerialized]
        private static List<string> _storeVariableFbNames;

        /// <summary>
        /// Same lazy, shared scheme as the store list.
        /// </summary>
        [NonSerialized]
        private static List<string> _loadVariableFbNames;

        /// <summary>
        /// Working memory handed to the simulator on each build. Its size comes from the native
        /// library, and because it is excluded from serialization it has to be reallocated after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        private byte[] _instanceMemory;

        /// <summary>
        /// Names by variable position, 34 entries; an empty string leaves that position without a
        /// store name. Several entries reuse property display names: index 0 is String612 (Mode),
        /// indexes 3 to 5 are String607, String608 and String609 (Kp, Ti, Td), and indexes 7 and 8
        /// are String626 and String627 (PowerMax, PowerMin).
        /// </summary>
        public override List<string> StoreVariableFbNames => _storeVariableFbNames ?? (_storeVariableFbNames = new List<string>(
                                                                 new[]
                                                                 {
                                                                     Resources.String612, Resources.String624, string.Empty, Resources.String607, Resources.String608, Resources.String609, Resources.String625,
                                                                     Resources.String626, Resources.String627, Resources.PID_XnParameterName, string.Empty, string.Empty,
                                                                     string.Empty, Resources.PID_OutputTypeParameterName, Resources.PID_TsmParameterName, Resources.PID_TimpParameterName,
                                                                     Resources.PID_YluftParameterName, Resources.PorogSpParameterName, Resources.PID_cmdMoreParameterName, Resources.PID_cmdLessParameterName,
                                                                     string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                                                                     string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                                                                     string.Empty, Resources.PID_Pv0ParameterName
                                                                 }));

        /// <summary>
        /// 22 entries, with names at indexes 2, 10, 11, 12, 20 and 21. These are exactly the
        /// positions left empty in the store list, so no position carries both a load name and a
        /// store name.
        /// </summary>
        public override List<string> LoadVariableFbNames => _loadVariableFbNames ?? (_loadVariableFbNames = new List<string>(
                                                                new[]
                                                                {
                                                                    string.Empty, string.Empty, Resources.String631, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                                                                    Resources.String628, Resources.String629, Resources.String630, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                                                                    string.Empty, Resources.PID_moreParameterName, Resources.PID_lessParameterName
                                                                }));

        /// <summary>
        /// Leaves every field at its default, so the buffer and the property bag stay null until
        /// something else sets them, as OnDeserialized does for the buffer.
        /// </summary>
        public PidWithValveElement() { }

        /// <summary>
        /// The base receives the director for this type, the point (0, 0) and false; the
        /// PropertyPid(Element) constructor supplies the default parameter values.
        /// </summary>
        public PidWithValveElement(string title, FB typeFb)
            : base(title, FunctionalBlocksDirector.From<PidWithValveElement>(), new NPointF(0, 0), false, typeFb)
        {
            _instanceMemory = new byte[Owen.ProgrammableRelay.Native.GetSimulatePidValveInstanceSize()];
            descriptor = Resources.String606;
            property = new PropertyPid(this);
            groupName = Resources.String656;
        }

        /// <summary>
        /// Reached only through FromSnapshot. The base is built from the nested block snapshot and
        /// the parameters from the whole PID-with-valve snapshot; unlike the public constructor,
        /// this one does not assign descriptor.
        /// </summary>
        private PidWithValveElement(PidWithValveElementSnapshot snapshot, ElementBaseDirector buildDirector)
        : base(snapshot.PidElementSnapshot.ElementBlockSnapshot, buildDirector)
        {
            _instanceMemory = new byte[Owen.ProgrammableRelay.Native.GetSimulatePidValveInstanceSize()];
            property = new PropertyPid(this, snapshot);
            groupName = Resources.String656;
        }

        internal static PidWithValveElement FromSnapshot(PidWithValveElementSnapshot snapshot)
        {
            var pidElement = new PidWithValveElement(snapshot, FunctionalBlocksDirector.From<PidWithValveElement>());
            // This call must follow construction: the element exists first, then the base fills in
            // element-level state from the innermost ElementSnapshot, with null as the second
            // argument.
            pidElement.InitializeBySnapshot(snapshot.PidElementSnapshot.ElementBlockSnapshot.ElementSnapshot, null);
            return pidElement;
        }

        public PidWithValveElementSnapshot CreateSnapshot()
        {
            // The hard cast throws InvalidCastException if property holds another PropertyElement
            // type. Each ValuePropertyEx value goes through Convert.ToSingle whatever numeric type
            // it holds. Pv0 is not among the saved values.
            var propertyPid = (PropertyPid)property;
            var pidElementSnapshot = new PidElementSnapshot(
                CreateElementBlockSnapshot(),
                Convert.ToSingle(propertyPid.Kp.Value),
                Convert.ToSingle(propertyPid.Ti.Value),
                Convert.ToSingle(propertyPid.Td.Value),
                Convert.ToSingle(propertyPid.Power.Value),
                Convert.ToSingle(propertyPid.PowerMin.Value),
                Convert.ToSingle(propertyPid.PowerMax.Value),
                propertyPid.Mode);
            // The PID part is wrapped together with the valve-specific PorogSp, Tsm, Timp, Yluft
            // and OEtype.
            var pidWithValveElementSnapshot = new PidWithValveElementSnapshot(
                pidElementSnapshot,
                Convert.ToSingle(propertyPid.PorogSp.Value),
                Convert.ToSingle(propertyPid.Tsm.Value),
                Convert.ToSingle(propertyPid.Timp.Value),
                Convert.ToSingle(propertyPid.Yluft.Value),
                propertyPid.OEtype);
            return pidWithValveElementSnapshot;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext sc)
        {
            // Runs after binary deserialization; without it the NonSerialized buffer would be null
            // when BuildToProgram passes it to the simulator. The new array is zero-filled, so
            // nothing held in the old buffer carries over.
            _instanceMemory = new byte[Owen.ProgrammableRelay.Native.GetSimulatePidValveInstanceSize()];
        }

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // Reads simulator time and mode from the compiler, creates the FB instance through the
            // builder registered for typeFB, then invokes the simulator method registered for the
            // same typeFB. The argument order must match what that method expects: instance, mode
            // flag, buffer, time. The same _instanceMemory array goes in on every call, so bytes
            // written into it are still there at the next build.
            var simulatorTime = compiler.GetSimulatorTime();
            var functionalBlockInstance = (FunctionalBlockInstance)BuilderFactory.Builders[typeFB](program, this);
            Simulator.Methods.Blocks[typeFB].Invoke(program, new object[] { functionalBlockInstance, compiler.GetSimulatorModeEnabled(), _instanceMemory, simulatorTime });
        }

        /// <summary>
        /// Answers the builder by parameter name. "Storages" is matched case-sensitively and
        /// returns an array; every other name is matched after ToUpperInvariant and returns a boxed
        /// float.
        /// </summary>
        public object GetValueToBuilder(string nameProperty, IProgram program)
        {
            var propertyPid = (PropertyPid)property;
            if (string.Equals(nameProperty, "Storages"))
            {
                // Starts from each block variable's declared storage type, in variable order, then
                // marks as Static every position that a linked store element references. Example:
                // a store element with IndexVariable 3 sets varTypes[3] to Static and leaves the
                // other positions as declared.
                var varTypes = FunctionalBlocks.GetBlock(typeFB).Variables.Select(item => item.StorageType).ToArray();
                var storeVariables = GetLinkedElements().OfType<ElementStoreFB>().Select(el => (ElementLoadFB.PropertyElementLoadFB)el.Property);
                foreach (var variable in storeVariables)
                {
                    // A negative index aborts compilation with a CompilerException naming the
                    // store element's parent element.
                    if (variable.IndexVariable < 0) throw new CompilerException(Resources.String96, new Element[] { variable.ParentElement });

                    varTypes[variable.IndexVariable] = StorageType.Static;
                }
                return varTypes;
            }

            // The match ignores culture and case, so "kp", "Kp" and "KP" all reach the KP case. A
            // lowercase "storages" skips the branch above and ends in the default case.
            switch (nameProperty.ToUpperInvariant())
            {
                case "MODE":
                    // Any nonzero Mode becomes 1f; zero becomes 0f.
                    return propertyPid.Mode != 0 ? 1f : 0f;
                case "KP":
                    return Convert.ToSingle(propertyPid.Kp.Value);
                case "TI":
                    return Convert.ToSingle(propertyPid.Ti.Value);
                case "TD":
                    return Convert.ToSingle(propertyPid.Td.Value);
                case "POROGSP":
                    return Convert.ToSingle(propertyPid.PorogSp.Value);
                case "OETYPE":
                    // The enum goes through int to float, so an OutputType whose underlying value
                    // is 2 is returned as 2f.
                    return (float)(int)propertyPid.OEtype;
                case "POWER_DEF":
                    return Convert.ToSingle(propertyPid.Power.Value);
                case "PMAX":
                    return Convert.ToSingle(propertyPid.PowerMax.Value);
                case "PMIN":
                    return Convert.ToSingle(propertyPid.PowerMin.Value);
                case "TSM":
                    return Convert.ToSingle(propertyPid.Tsm.Value);
                case "TIMP":
                    return Convert.ToSingle(propertyPid.Timp.Value);
                case "YLUFT":
                    return Convert.ToSingle(propertyPid.Yluft.Value);
                case "PV0":
                    return Convert.ToSingle(propertyPid.Pv0.Value);
                default:
                    // Unknown names raise NotSupportedException with the name formatted into the
                    // resource message.
                    throw new NotSupportedException(string.Format(Resources.String473, nameProperty));
            }
        }

        /// <summary>
        /// Numeric value of the FB enum this element carries.
        /// </summary>
        public int IdFB => (int)typeFB;

        /// <summary>
        /// Parameter bag shown in the property grid. Numeric parameters are ValuePropertyEx
        /// objects, while Mode and OEtype are enums. Each public property is paired with a
        /// ShouldSerialize method that returns false. By the component-model convention, this tells
        /// the property grid and designers that the value never differs from its default, so it is
        /// neither shown in bold nor written by designer serialization.
        /// </summary>
        [Serializable]
        // ReSharper disable once InconsistentNaming
        private sealed class PropertyPid : PropertyElement
        {
            #region Поля классов PID 

            private ValuePropertyEx _kpValue;

            private ValuePropertyEx _tiValue;

            private ValuePropertyEx _tdValue;

            private ValuePropertyEx _porogSpValue;

            private ValuePropertyEx _powerValue;

            private PidMode _modeValue;

            private OutputType _oEtype;

            private ValuePropertyEx _powerMax;

            private ValuePropertyEx _powerMin;

            private ValuePropertyEx _tsmValue;

            private ValuePropertyEx _timpValue;

            private ValuePropertyEx _yluftValue;

            private ValuePropertyEx _pv0Value;

            [MyCategory("CommonParametersCategory")]
            [MyDisplayName(nameof(Resources.String612))]
            [MyDescription(nameof(Resources.PID_ModeParameterDescription))]
            [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
            public PidMode Mode
            {
                get => _modeValue;
                set => _modeValue = value;
            }
            // ReSharper disable once UnusedMember.Local
            private bool ShouldSerializeMode() { return false; }

            [MyCategory("CommonParametersCategory")]
            [MyDisplayName(nameof(Resources.String607))]
            [MyDescription(nameof(Resources.String634))]
            [TypeConverter(typeof(ValueTypeConverter))]
            public ValuePropertyEx Kp
            {
                get => _kpValue;
                set => _kpValue = value;
            }
            // ReSharper disable once UnusedMember.Local
            private bool ShouldSerializeKp() { return false; }

            [MyCategory("CommonParametersCategory")]
            [MyDisplayName(nameof(Resources.String608))]
            [MyDescription(nameof(Resources.String635))]
            [TypeConverter(typeof(ValueTypeConverter))]
            public ValuePropertyEx Ti
            {
                get => _tiValue;
                set => _tiValue = value;
            }
            // ReSharper disable once UnusedMember.Local
            private bool ShouldSerializeTi() { return false; }

            [MyCategory("CommonParametersCategory")]
            [MyDisplayName(nameof(Resources.String609))]
            [MyDescription(nameof(Resources.String636))]
            [TypeConverter(typeof(ValueTypeConverter))]
            public ValuePropertyEx Td
            {
                get => _tdValue;
                set => _tdValue = value;
            }
            // ReSharper disable once UnusedMember.Local
            private bool ShouldSerializeTd() { return false; }

            [MyCategory("CommonParametersCategory")]
            [MyDisplayName(nameof(Resources.PorogSpParameterName))]
            [MyDescription(nameof(Resources.PorogSpParameterDescription))]
            [TypeConverter(typeof(ValueTypeConverter))]
            public ValuePropertyEx PorogSp
            {
                get => _porogSpValue;
                set => _porogSpValue = value;
            }
            // ReSharper disable once UnusedMember.Local
            private bool ShouldSerializePorogSp() { return false; }

            [MyCategory("CommonParametersCategory")]
            [MyDisplayName(nameof(Resources.PID_Pv0ParameterName))]
            [MyDescription(nameof(Resources.PID_Pv0ParameterDescription))]
            [TypeConverter(typeof(ValueTypeConverter))]
            public ValuePropertyEx Pv0
            {
                get => _pv0Value;
                set => _pv0Value = value;
            }
            // ReSharper disable once UnusedMember.Local
            private bool ShouldSerializePv0() { return false; }

            /// <summary>
            /// RefreshProperties.All makes the property grid re-query every property when the
            /// output type changes, so the DependentBrowsable conditions on the power and valve
            /// groups are evaluated again.
            /// </summary>
            [MyCategory("CommonParametersCategory")]
            [MyDisplayName(nameof(Resources.PID_OutputTypeParameterName))]
            [MyDescription(nameof(Resources.PID_OEtypeParameterDescription))]
            [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
            [RefreshProperties(RefreshProperties.All)]
            public OutputType OEtype
            {
                get => _oEtype;
                set => _oEtype = value;
            }
            // ReSharper disable once UnusedMember.Local
            private bool ShouldSerializeOEtype() { return false; }
           
            /// <summary>
            /// Power, PowerMin and PowerMax all carry the same condition: OEtype equal to Power.
            /// </summary>
            [MyCategory("PID_PowerCategoryName")]
            [MyDisplayName(nameof(Resources.String610))]
            [MyDescription(nameof(Resources.String611))]
            [TypeConverter(typeof(ValueTypeConverter))]
            [DependentBrowsable(NameProperty = nameof(OEtype), Value = OutputType.Power)]
            public ValuePropertyEx Power
            {
                get => _powerValue;
                set => _powerValue = value;
            }
            // ReSharper disable once UnusedMember.Local
            private bool ShouldSerializePower() { return false; }

            [MyCategory("PID_PowerCategoryName")]
            [MyDisplayName(nameof(Resources.String627))]
            [MyDescription(nameof(Resources.String632))]
            [TypeConverter(typeof(ValueTypeConverter))]
            [DependentBrowsable(NameProperty = nameof(OEtype), Value = OutputType.Power)]
            public ValuePropertyEx PowerMin
            {
                get => _powerMin;
                set => _powerMin = value;
            }
            // ReSharper disable once UnusedMember.Local
            private bool ShouldSerializePowerMin() { return false; }

            [MyCategory("PID_PowerCategoryName")]
            [MyDisplayName(nameof(Resources.String626))]
            [MyDescription(nameof(Resources.String633))]
            [TypeConverter(typeof(ValueTypeConverter))]
            [DependentBrowsable(NameProperty = nameof(OEtype), Value = OutputType.Power)]
            public ValuePropertyEx PowerMax
            {
                get => _powerMax;
                set => _powerMax = value;
            }
            // ReSharper disable once UnusedMember.Local
            private bool ShouldSerializePowerMax() { return false; }

            /// <summary>
            /// Same OEtype condition as the power group but with IsNegative set, whereas Timp and
            /// Yluft below are tied to ValveDiscrete.
            /// </summary>
            [MyCategory("PID_ValveCategoryName")]
            [MyDisplayName(nameof(Resources.PID_TsmParameterName))]
            [MyDescription(nameof(Resources.PID_TsmParameterDescription))]
            [TypeConverter(typeof(ValueTypeConverter))]
            [DependentBrowsable(NameProperty = nameof(OEtype), Value = OutputType.Power, IsNegative = true)]
            public ValuePropertyEx Tsm
            {
                get => _tsmValue;
                set => _tsmValue = value;
            }
            // ReSharper disable once UnusedMember.Local
            private bool ShouldSerializeTsm() { return false; }

            [MyCategory("PID_ValveCategoryName")]
            [MyDisplayName(nameof(Resources.PID_TimpParameterName))]
            [MyDescription(nameof(Resources.PID_TimpParameterDescription))]
            [TypeConverter(typeof(ValueTypeConverter))]
            [DependentBrowsable(NameProperty = nameof(OEtype), Value = OutputType.ValveDiscrete)]
            public ValuePropertyEx Timp
            {
                get => _timpValue;
                set => _timpValue = value;
            }
            // ReSharper disable once UnusedMember.Local
            private bool ShouldSerializeTimp() { return false; }

            [MyCategory("PID_ValveCategoryName")]
            [MyDisplayName(nameof(Resources.PID_YluftParameterName))]
            [MyDescription(nameof(Resources.PID_YluftParameterDescription))]
            [TypeConverter(typeof(ValueTypeConverter))]
            [DependentBrowsable(NameProperty = nameof(OEtype), Value = OutputType.ValveDiscrete)]
            public ValuePropertyEx Yluft
            {
                get => _yluftValue;
                set => _yluftValue = value;
            }
            // ReSharper disable once UnusedMember.Local
            private bool ShouldSerializeYluft() { return false; }
            #endregion


            public PropertyPid() { }

            internal PropertyPid(Element element)
                : base(element, (string)null)
            {
                // Defaults for a new element, each a starting value followed by two limits: for
                // example, Kp starts at 10 within 0 to 9999 and Tsm at 100 within 5 to 999. Mode
                // and OEtype keep the zero value of their enums.
                _kpValue = new ValuePropertyEx(10f, 0f, 9999f);
                _tiValue = new ValuePropertyEx(10f, 0f, 4000f);
                _tdValue = new ValuePropertyEx(0f, 0f, 4000f);
                _porogSpValue = new ValuePropertyEx(0f, 0f, 9999f);
                _powerValue = new ValuePropertyEx(0.0f, -9999f, 9999f);
                _powerMax = new ValuePropertyEx(100.0f, -9999f, 9999f);
                _powerMin = new ValuePropertyEx(0.0f, -9999f, 9999f);
                _tsmValue = new ValuePropertyEx(100.0f, 5f, 999f);
                _timpValue = new ValuePropertyEx(1.0f, 0.001f, 100f);
                _yluftValue = new ValuePropertyEx(0.0f, 0f, 10.0f);
                _pv0Value = new ValuePropertyEx(20.0f, -10.0f, 2000.0f);
            }

            /// <summary>
            /// The snapshot's KiValue and KdValue fill Ti and Td, the same order in which
            /// CreateSnapshot passes Ti and Td.
            /// </summary>
            internal PropertyPid(Element element, PidWithValveElementSnapshot elementSnapshot)
                : base(element, elementSnapshot.PidElementSnapshot.ElementBlockSnapshot.ElementSnapshot)
            {
                _modeValue = elementSnapshot.PidElementSnapshot.Mode;
                _oEtype = elementSnapshot.OutputType;
                // The limits match the other constructor except Kp, whose upper limit here is
                // 100000 rather than 9999.
                _kpValue = new ValuePropertyEx(elementSnapshot.PidElementSnapshot.KpValue, 0f, 100000f);
                _tiValue = new ValuePropertyEx(elementSnapshot.PidElementSnapshot.KiValue, 0f, 4000f);
                _tdValue = new ValuePropertyEx(elementSnapshot.PidElementSnapshot.KdValue, 0f, 4000f);
                _porogSpValue = new ValuePropertyEx(elementSnapshot.PorogSpValue, 0f, 9999f);
                _powerValue = new ValuePropertyEx(elementSnapshot.PidElementSnapshot.PowerValue, -9999f, 9999f);
                _powerMax = new ValuePropertyEx(elementSnapshot.PidElementSnapshot.PowerMax, -9999f, 9999f);
                _powerMin = new ValuePropertyEx(elementSnapshot.PidElementSnapshot.PowerMin, -9999f, 9999f);
                _tsmValue = new ValuePropertyEx(elementSnapshot.TsmValue, 5f, 999f);
                _timpValue = new ValuePropertyEx(elementSnapshot.TimpValue, 0.001f, 100f);
                _yluftValue = new ValuePropertyEx(elementSnapshot.YluftValue, 0f, 10f);
                // Pv0 is not read from the snapshot; it starts at 20 within -10 to 2000, as it
                // does for a new element.
                _pv0Value = new ValuePropertyEx(20.0f, -10.0f, 2000.0f);
            }

            public override object Clone()
            {
                // base.Clone supplies the copy, and each ValuePropertyEx is then cloned so that
                // editing the copy leaves the original's values alone. Mode and OEtype are not
                // touched here and keep whatever base.Clone gave them. Any further ValuePropertyEx
                // field needs its own line here.
                var clone = (PropertyPid)base.Clone();
                clone._kpValue = (ValuePropertyEx)_kpValue.Clone();
                clone._tiValue = (ValuePropertyEx)_tiValue.Clone();
                clone._tdValue = (ValuePropertyEx)_tdValue.Clone();
                clone._porogSpValue = (ValuePropertyEx)_porogSpValue.Clone();
                clone._powerValue = (ValuePropertyEx)_powerValue.Clone();
                clone._powerMax = (ValuePropertyEx)_powerMax.Clone();
                clone._powerMin = (ValuePropertyEx)_powerMin.Clone();
                clone._tsmValue = (ValuePropertyEx)_tsmValue.Clone();
                clone._timpValue = (ValuePropertyEx)_timpValue.Clone();
                clone._yluftValue = (ValuePropertyEx)_yluftValue.Clone();
                clone._pv0Value = (ValuePropertyEx)_pv0Value.Clone();
                return clone;
            }
        }
    }
}
