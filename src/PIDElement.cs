/*
 * Models a PID controller block. PropertyPid holds the tuning values shown in the property grid:
 * Kp, Ki, Kd, default power, power limits and mode. PidElement owns a PropertyPid and turns it
 * into and out of a PidElementSnapshot. During the build, PidElement hands its values to the
 * registered builder through GetValueToBuilder and runs the simulator block with a native instance
 * buffer. That buffer is sized by Native.GetSimulatePidInstanceSize in both non-empty constructors
 * and again after deserialization.
 */
using Owen.ExternalInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Nevron.Diagram;
using Nevron.Filters;
using Nevron.GraphicsCore;
using Nevron.Serialization;
using Owen.ExternalInterfaces.TypeConverters;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;
using Simulator;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Every parameter except Mode is a ValuePropertyEx. Kp, Power, PowerMax and PowerMin are
    /// created with the range 0 to 100, while Ki and Kd get no range arguments.
    /// </summary>
    [Serializable]
    internal sealed class PropertyPid : Element.PropertyElement
    {
        private ValuePropertyEx _kpValue;
        private ValuePropertyEx _kiValue;
        private ValuePropertyEx _kdValue;
        private ValuePropertyEx _powerValue;
        private PidMode _modeValue;
        private ValuePropertyEx _powerMax;
        private ValuePropertyEx _powerMin;

        [MyCategory(nameof(Resources.String55))]
        [MyDisplayName(nameof(Resources.String612))]
        [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
        public PidMode Mode 
        { 
            get => _modeValue;
            set => _modeValue = value;
        }
        /// <summary>
        /// Under the component-model ShouldSerialize naming pattern, returning false marks the
        /// value as never changed from default. The same holds for each ShouldSerialize method
        /// below.
        /// </summary>
        private bool ShouldSerializeMode() => false;

        [MyCategory(nameof(Resources.String55))]
        [MyDisplayName(nameof(Resources.String610))]
        [MyDescription(nameof(Resources.String611))]
        [TypeConverter(typeof(ValueTypeConverter))]
        public ValuePropertyEx  Power
        { 
            get => _powerValue;
            set => _powerValue = value;
        }
        private bool ShouldSerializePower() => false;

        [MyCategory(nameof(Resources.String55))]
        [MyDisplayName(nameof(Resources.String609))]
        [MyDescription(nameof(Resources.String636))]
        [TypeConverter(typeof(ValueTypeConverter))]
        public ValuePropertyEx Kd
        { 
            get => _kdValue;
            set => _kdValue = value;
        }
        private bool ShouldSerializeKd() => false;

        [MyCategory(nameof(Resources.String55))]
        [MyDisplayName(nameof(Resources.String608))]
        [MyDescription(nameof(Resources.String635))]
        [TypeConverter(typeof(ValueTypeConverter))]
        public ValuePropertyEx Ki 
        { 
            get => _kiValue;
            set => _kiValue = value;
        }
        private bool ShouldSerializeKi() => false;

        [MyCategory(nameof(Resources.String55))]
        [MyDisplayName(nameof(Resources.String607))]
        [MyDescription(nameof(Resources.String634))]
        [TypeConverter(typeof(ValueTypeConverter))]
        public ValuePropertyEx Kp
        { 
            get => _kpValue;
            set => _kpValue = value;
        }
        private bool ShouldSerializeKp() => false;

        [MyCategory(nameof(Resources.String55))]
        [MyDisplayName(nameof(Resources.String627))]
        [MyDescription(nameof(Resources.String632))]
        [TypeConverter(typeof(ValueTypeConverter))]
        public ValuePropertyEx PowerMin
        { 
            get => _powerMin;
            set => _powerMin = value;
        }
        private bool ShouldSerializePowerMin() => false;

        [MyCategory(nameof(Resources.String55))]
        [MyDisplayName(nameof(Resources.String626))]
        [MyDescription(nameof(Resources.String633))]
        [TypeConverter(typeof(ValueTypeConverter))]
        public ValuePropertyEx PowerMax 
        { 
            get => _powerMax;
            set => _powerMax = value; 
        }
        private bool ShouldSerializePowerMax() => false;

        public PropertyPid() { }

        /// <summary>
        /// New element defaults are Kp 0, Ki 0, Kd 0, Power 0, PowerMax 80 and PowerMin 20. Mode
        /// keeps its enum default.
        /// </summary>
        internal PropertyPid(Element element) : base(element)
        {
            _kpValue = new ValuePropertyEx(0f, 0f, 100f);
            _kiValue = new ValuePropertyEx(0f);
            _kdValue = new ValuePropertyEx(0f);
            _powerValue = new ValuePropertyEx(0f, 0f, 100f);
            _powerMax = new ValuePropertyEx(80f, 0f, 100f);
            _powerMin = new ValuePropertyEx(20f, 0f, 100f);
        }

        /// <summary>
        /// Base state comes from the element snapshot nested inside the PID snapshot. Each value is
        /// rewrapped with the same ranges a new element uses.
        /// </summary>
        internal PropertyPid(Element element, DomainLayer.SchemeModels.Elements.PidElementSnapshot elementSnapshot)
            : base(element, elementSnapshot.ElementBlockSnapshot.ElementSnapshot)
        {
            _kpValue = new ValuePropertyEx(elementSnapshot.KpValue, 0f, 100f);
            _kiValue = new ValuePropertyEx(elementSnapshot.KiValue);
            _kdValue = new ValuePropertyEx(elementSnapshot.KdValue);
            _powerValue = new ValuePropertyEx(elementSnapshot.PowerValue, 0f, 100f);
            _powerMax = new ValuePropertyEx(elementSnapshot.PowerMax, 0f, 100f);
            _powerMin = new ValuePropertyEx(elementSnapshot.PowerMin, 0f, 100f);
            _modeValue = elementSnapshot.Mode;
        }

        /// <summary>
        /// A stream can lack the power limits, leaving them null. They are then filled with the
        /// new-element defaults of 80 and 20 before the base handler runs.
        /// </summary>
        protected override void OnDeserialized(StreamingContext sc)
        {
            #region файлы сохранённые в версиях до 2.3.7 включительно

            if (_powerMax == null)
                _powerMax = new ValuePropertyEx(80f, 0f, 100f);
            if (_powerMin == null)
                _powerMin = new ValuePropertyEx(20f, 0f, 100f);

            #endregion

            base.OnDeserialized(sc);
        }

        /// <summary>
        /// Each ValuePropertyEx is cloned separately, so editing the copy does not change the
        /// original. _modeValue is not touched here and keeps what base.Clone produced.
        /// </summary>
        public override object Clone()
        {
            var clone = (PropertyPid)base.Clone();

            clone._kpValue =(ValuePropertyEx ) _kpValue.Clone();
            clone._kiValue = (ValuePropertyEx)_kiValue.Clone();
            clone._kdValue = (ValuePropertyEx)_kdValue.Clone();
            clone._powerValue = (ValuePropertyEx)_powerValue.Clone();
            clone._powerMax = (ValuePropertyEx)_powerMax.Clone();
            clone._powerMin = (ValuePropertyEx)_powerMin.Clone();

            return clone;
        }
    }

    [Serializable]
    public sealed class PidElement : ElementBlock, IBuilderContract
    {
        #region Поля

        /// <summary>
        /// Both name lists are static, so they are shared by every PidElement. Each is built once,
        /// with the resource strings of the culture active at first access.
        /// </summary>
        [NonSerialized]
        private static List<string> _storeVariableFbNames;
        [NonSerialized]
        private static List<string> _loadVariableFbNames;
        /// <summary>
        /// Scratch memory for the native PID simulation. It is not serialized, which is why
        /// OnDeserialized reallocates it.
        /// </summary>
        [NonSerialized]
        private byte[] _instanceMemory;

        #endregion

        #region Свойства

        /// <summary>
        /// Nine entries; empty strings hold positions without a name.
        /// </summary>
        public override List<string> StoreVariableFbNames => _storeVariableFbNames ?? (_storeVariableFbNames = new List<string>(new[]
        {
            string.Empty,
            Resources.String624,
            string.Empty,
            Resources.String607,
            Resources.String608,
            Resources.String609,
            Resources.String625,
            Resources.String626,
            Resources.String627,
        }));

        /// <summary>
        /// Thirteen entries; only four of them carry a name.
        /// </summary>
        public override List<string> LoadVariableFbNames => _loadVariableFbNames ?? (_loadVariableFbNames = new List<string>(new[]
        {
            string.Empty,
            string.Empty,
            Resources.String631,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            Resources.String628,
            Resources.String629,
            Resources.String630,
        }));

        #endregion

        #region Конструкторы

        public PidElement() { }

        /// <summary>
        /// Конструктор класса "Задание энергии в ПИД-регуляторе"
        /// </summary>
        public PidElement(string title, FB typeFb)
            : base(title, FunctionalBlocksDirector.From<PidElement>(), new(0, 0), false, typeFb)
        {
            // The buffer length is whatever the native side reports for one PID instance.
            _instanceMemory = new byte[Native.GetSimulatePidInstanceSize()];
            this.descriptor = Resources.String606;
            property = new PropertyPid(this);
            groupName = Resources.String656;
        }

        private PidElement(DomainLayer.SchemeModels.Elements.PidElementSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementBlockSnapshot, buildDirector)
        {
            _instanceMemory = new byte[Native.GetSimulatePidInstanceSize()];
            property = new PropertyPid(this, snapshot);
            groupName = Resources.String656;
        }

        #endregion

        #region Внутренние методы

        /// <summary>
        /// The director is created before construction, and the inner ElementSnapshot is applied
        /// after it.
        /// </summary>
        internal static PidElement FromSnapshot(DomainLayer.SchemeModels.Elements.PidElementSnapshot snapshot)
        {
            var result = new PidElement(snapshot, FunctionalBlocksDirector.From<PidElement>());
            result.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
            return result;
        }

        /// <summary>
        /// Each value is converted with Convert.ToSingle in the order Kp, Ki, Kd, Power, PowerMin,
        /// PowerMax, followed by Mode.
        /// </summary>
        public DomainLayer.SchemeModels.Elements.PidElementSnapshot CreateSnapshot()
        {
            var p = ((PropertyPid)property);
            return new DomainLayer.SchemeModels.Elements.PidElementSnapshot(CreateElementBlockSnapshot(),
                Convert.ToSingle(p.Kp.Value), Convert.ToSingle(p.Ki.Value), Convert.ToSingle(p.Kd.Value),
                Convert.ToSingle(p.Power.Value), Convert.ToSingle(p.PowerMin.Value), Convert.ToSingle(p.PowerMax.Value),
                p.Mode);
        }

        #endregion

        /// <summary>
        /// Without this, _instanceMemory would be null after deserialization, because the field is
        /// NonSerialized.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext sc)
        {
            _instanceMemory = new byte[Native.GetSimulatePidInstanceSize()];
        }

        /// <summary>
        /// The builder registered for typeFB receives this element, which implements
        /// IBuilderContract, and returns the block instance. The simulator method for the same
        /// typeFB then gets that instance, the simulator mode flag, this element's buffer and the
        /// simulator time.
        /// </summary>
        protected override void BuildToProgram(ProgramCode program, Owen.Compiling.ICompiler compiler, Owen.Compiling.ISynchronizationContext context)
        {
            var simulatorTime = compiler.GetSimulatorTime();
            var fb = (FunctionalBlockInstance)Owen.Compiling.BuilderFactory.Builders[typeFB].Invoke(program, this);
            Methods.Blocks[typeFB].Invoke(program, new object[] { fb, compiler.GetSimulatorModeEnabled(), _instanceMemory, simulatorTime });
        }

        /// <summary>
        /// Only "Storages" is matched case-sensitively. Every other name is upper-cased, so "xp"
        /// and "XP" both return Kp.
        /// </summary>
        public object GetValueToBuilder(string nameProperty, IProgram program)
        {
            PropertyPid property = (PropertyPid)this.property;
            if (string.Equals(nameProperty, "Storages"))
            {
                // Starts from the storage type of every variable in the PID block definition.
                StorageType[] storages = FunctionalBlocks.GetBlock(FB.PID).Variables.Select(item => item.StorageType).ToArray();
                ElementLoadFB.PropertyElementLoadFB[] loads = GetLinkedElements().OfType<ElementStoreFB>().Select(el => (ElementLoadFB.PropertyElementLoadFB)el.Property).ToArray();
                foreach (ElementLoadFB.PropertyElementLoadFB load in loads)
                {
                    // A negative index raises a CompilerException that points at the linked
                    // element. An index past the end of the array throws IndexOutOfRangeException
                    // instead.
                    if (load.IndexVariable < 0)
                        throw new CompilerException(Resources.String96, new Element[] { load.ParentElement });

                    // For example, a linked element with IndexVariable 3 turns storages[3] into
                    // Out, and all other entries keep their block defaults.
                    storages[load.IndexVariable] = StorageType.Out;
                }
                return storages;
            }

            // MODE yields 1 for any non-default Mode and 0 otherwise. XP, TI and TD map to Kp, Ki
            // and Kd, and unknown names throw NotSupportedException.
            return nameProperty.ToUpperInvariant() switch
            {
                "MODE" => (object)(property.Mode != default ? 1 : 0),
                "XP" => Convert.ToSingle(property.Kp.Value),
                "TI" => Convert.ToSingle(property.Ki.Value),
                "TD" => Convert.ToSingle(property.Kd.Value),
                "POWER_DEF" => Convert.ToSingle(property.Power.Value),
                "PMAX" => Convert.ToSingle(property.PowerMax.Value),
                "PMIN" => Convert.ToSingle(property.PowerMin.Value),
                _ => throw new NotSupportedException(string.Format(Resources.String473, nameProperty))
            };
        }

        /// <summary>
        /// The numeric value of typeFB.
        /// </summary>
        public int IdFB => (int)typeFB;
    }
}
