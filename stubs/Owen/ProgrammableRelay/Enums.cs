// Stand-in for the maker's framework: the enums of the programmable relay's model (Owen.ProgrammableRelay).
using System.ComponentModel;
using Owen.ProgrammableRelay.Attributes;

namespace Owen.ProgrammableRelay
{
    /// <summary>Type of a program variable; the variable table offers the members not marked [Browsable(false)], and a type shows by its display name.</summary>
    [TypeConverter(typeof(Owen.ExternalInterfaces.EnumTypeConverter))]
    public enum VariableType
    {
        /// <summary>A bit: the discrete type, which a pin built with the default type carries.</summary>
        Bool,
        [Browsable(false)]
        FunctionBlock,
        Int,
        /// <summary>A network or remote variable's integer, which the master page's type column and the variables' export name Int.</summary>
        [Browsable(false), Description("Int")]
        Dword,
        [BrowsableFloat]
        Float,
        [BrowsableString]
        String,
        [Browsable(false)]
        Bit32INT,
        [Browsable(false)]
        Local,
        [Browsable(false)]
        Dint,
        [Browsable(false)]
        U32,
        [Browsable(false)]
        INTEGER,
        [Browsable(false)]
        Byte,
        [Browsable(false)]
        UnsignedInteger,
        [Browsable(false)]
        TCNT,
        [Browsable(false)]
        Конфигурационный,
        [Browsable(false)]
        NotSet,
        [Browsable(false)]
        BooleanVariable,
        [Browsable(false)]
        Hex,
        [Browsable(false)]
        Word,
        [Browsable(false)]
        UnsignedInt,
        [Browsable(false)]
        Uint,
        [Browsable(false)]
        Coil,
        [Browsable(false)]
        Signed32Bit,
        [Browsable(false)]
        Unsigned32Bit,
        [Browsable(false)]
        META_VOID,
        [Browsable(false)]
        Enum,
        [Browsable(false)]
        Int32,
        [Browsable(false)]
        Type5,
        [Browsable(false)]
        Type6,
        [Browsable(false)]
        Condensed,
        [Browsable(false)]
        Long,
        [Browsable(false)]
        Invalid,
        [Browsable(false)]
        Binary,
        [Browsable(false)]
        SignedByte,
        [Browsable(false)]
        BitMaskArray,
        [Browsable(false)]
        BitFieldU2,
        [Browsable(false)]
        UInteger32,
        [Browsable(false)]
        Bit8,
        [Browsable(false)]
        Bit16,
        [Browsable(false)]
        Bit32,
        [Browsable(false)]
        DateTimeVar,
        [Browsable(false)]
        UnsignedShortInteger,
        [Browsable(false)]
        INT32,
        [Browsable(false)]
        INT16,
        [Browsable(false)]
        INT8,
        [Browsable(false)]
        BOOL,
        /// <summary>A discrete pin's or signal's type: another name of <see cref="Bool"/>, which its value is converted as.</summary>
        /// <summary>A bit, as input and output variables are redefined to: another name of <see cref="Bool"/>.</summary>
        [Browsable(false)]
        Bit = Bool,
        [Browsable(false)]
        Discret = Bool,
        [Browsable(false)]
        Discrete = Bool,
        [Browsable(false)]
        Двоичный = Bool,
        /// <summary>An analog pin's or signal's type (an analog output's too): another name of <see cref="Uint32"/>, the integer that a bit is converted to.</summary>
        [Browsable(false)]
        Analog = Uint32,
        [Browsable(false)]
        Аналоговый = Uint32,
        [Browsable(false)]
        AnalogueSignedInteger32 = Uint32,
        /// <summary>A four-byte unsigned integer, as analog input and output variables are redefined to: another name of <see cref="Uint32"/>.</summary>
        [Browsable(false)]
        UnsignedInteger4 = Uint32,
        /// <summary>The type of an untyped line, as a floating pin is reset to (-1): the pin takes the type of the line connected to it.</summary>
        [Browsable(false)]
        Undefined = -1,
        [Browsable(false)]
        AUTO_VARIABLE = Undefined,
        [Browsable(false)]
        Unknown = Undefined,
        /// <summary>The type of the empty variable, which leaves the lines of its element untyped: another name of <see cref="Undefined"/>.</summary>
        [Browsable(false)]
        Empty = Undefined,
        /// <summary>The pin of a Read from FB or Write to FB whose block is not picked yet, which the first line or the picked field types: another name of <see cref="Undefined"/>.</summary>
        [Browsable(false)]
        Единый = Undefined,
        /// <summary>The empty variable's type as the net elements check it (they convert no default value to it and hide their type row) and a variable picker's lack of a preferred type: another name of <see cref="Undefined"/>.</summary>
        [Browsable(false)]
        None = Undefined,
        /// <summary>A discrete line's type, as two automatic pins are joined with: another name of <see cref="Bool"/>.</summary>
        [Browsable(false)]
        DIGITAL = Bool,
        /// <summary>An analog line's type: another name of <see cref="Analog"/>.</summary>
        [Browsable(false)]
        ANALOG = Analog,
        /// <summary>The type a new variable of the variables table takes: another name of <see cref="Bool"/>.</summary>
        [Browsable(false)]
        Auto = Bool,
        /// <summary>The relay's four-byte unsigned integer, as a constant, an analog value, an integer block's pin and the variables table carry it, and the line a converter to an integer gives and a converter to a float takes: other names of <see cref="Int"/>, whose values take the whole uint range and which a line keeps (<see cref="Dword"/> stays a type of its own, which a line corrects to <see cref="Int"/>).</summary>
        [Browsable(false)]
        Uint32 = Int,
        [Browsable(false)]
        UInt32 = Int,
        [Browsable(false)]
        Bit32UNS = Int,
        [Browsable(false)]
        @int = Int,
        [Browsable(false)]
        Integer = Int,
        /// <summary>A constant's floating-point type: another name of <see cref="Float"/>.</summary>
        [Browsable(false)]
        float32 = Float,
        /// <summary>
        /// The float as the float blocks type their pins (RANGE_*, CHK_INT32, the float selector) and x→B converts it, as a pin's value box
        /// shows it, as a container's FLOAT parameter gives it, as a paste to a device without floats, the variables panel's
        /// icon, the simulation's bytes and the measuring module's analog input take it: other names of <see cref="Float"/>.
        /// </summary>
        [Browsable(false)]
        REAL = Float,
        [Browsable(false)]
        FP32 = Float,
        [Browsable(false)]
        Float32 = Float,
        [Browsable(false)]
        Float4 = Float,
        [Browsable(false)]
        Single = Float,
        [Browsable(false)]
        REALTYPE = Float,
        /// <summary>A constant's bit type: another name of <see cref="Bool"/>.</summary>
        [Browsable(false)]
        @bool = Bool,
        /// <summary>The variables table's bit and integer under the names its CSV export reads them by: <see cref="Bool"/> and <see cref="Int"/>.</summary>
        [Browsable(false)]
        Boolean = Bool,
        [Browsable(false)]
        DWORD = Int,
        /// <summary>
        /// A remote variable's float, as the build checks it by, and the float line a float converter gives, whose default
        /// value converts as a float and which takes two registers: other names of <see cref="Float"/>.
        /// </summary>
        [Browsable(false)]
        FloatingPoint = Float,
        [Browsable(false)]
        Real = Float,
        /// <summary>That float as a container parameter describes it: another name of <see cref="Float"/>.</summary>
        [Browsable(false)]
        FloatVar = Float,
        /// <summary>A remote variable's integer of one or two registers, as the build checks it and the master container narrows it by: other names of <see cref="Dword"/>.</summary>
        [Browsable(false)]
        SignedDoubleInteger = Dword,
        [Browsable(false)]
        LongWord = Dword,
        /// <summary>That integer of two registers as a container parameter describes it: another name of <see cref="Dword"/>.</summary>
        [Browsable(false)]
        DWord = Dword,
        /// <summary>That integer narrowed to one register: another name of <see cref="Word"/>.</summary>
        [Browsable(false)]
        SignedInteger = Word,
        /// <summary>The master container's node of that integer, whose default value it writes as an integer: other names of <see cref="Word"/> and <see cref="Dword"/>.</summary>
        [Browsable(false)]
        Integer16 = Word,
        [Browsable(false)]
        Integer32 = Dword,
        /// <summary>
        /// That integer as a remote variable's model gives it one register and names its maximum (65535), as a net writing element
        /// writes it and as a pin's line of it is drawn in the integer colour: other names of <see cref="Dword"/>.
        /// </summary>
        [Browsable(false)]
        Numeric = Dword,
        [Browsable(false)]
        Number = Dword,
        /// <summary>A float line's type, which the scheme names a float converter by: another name of <see cref="Float"/>.</summary>
        [Browsable(false)]
        EXPRESSION = Float,
        /// <summary>That integer as its default value converts, as the two-byte unsigned integer: other names of <see cref="Dword"/>.</summary>
        [Browsable(false)]
        Uint16 = Dword,
        [Browsable(false)]
        UInt16 = Dword,
        /// <summary>
        /// The bit, integer and float that the master page's type column offers, as a remote variable's build and the master's
        /// messages know them: other names of <see cref="Bool"/>, <see cref="Dword"/> and <see cref="Real"/>.
        /// </summary>
        [Browsable(false)]
        VT_BOOL = Bool,
        [Browsable(false)]
        VT_UINT16 = Dword,
        [Browsable(false)]
        VT_INT16 = Real,
        /// <summary>
        /// The register kinds the Modbus master's requests are packed by, as the master container's nodes carry them: a
        /// one-register integer (<see cref="Word"/>), a two-register integer (<see cref="Dword"/>) and a float (<see cref="Real"/>).
        /// </summary>
        [Browsable(false)]
        InputStatus = Word,
        [Browsable(false)]
        HoldingRegister = Dword,
        [Browsable(false)]
        InputRegister = Real
    }

    /// <summary>Operation codes of the relay's program: functional blocks and stack-machine instructions.</summary>
    public enum FB
    {
        StoreVariable,
        Pop,
        None,
        FBInput,
        ScatteredWriting,
        UGT,
        ULT,
        CHK_INT32,
        NOT,
        FLT_TO_I32,
        PID,
        Store,
        EXTRACT_NBIT,
        LD,
        Shl,
        Shr,
        CTCFB,
        F2,
        RC,
        CTU,
        ConstantBlock,
        GE,
        STN,
        ST,
        TOF,
        DECODE32,
        ENCODE32,
        OR,
        AND,
        Xnor,
        XOR,
        Not,
        RTrigger,
        TriggerRs,
        FTrigger,
        SEL,
        ToInt,
        RealToInt,
        INS10,
        RETTR,
        RETTW,
        Input,
        TimerPuls,
        DTRIG,
        TimerOn,
        INSERT_NBIT,
        BCON,
        BTOI,
        BLINK,
        Mul,
        Min,
        ChMax,
        MulL,
        Add,
        RANGE_I32,
        RANGE_I64,
        RANGE_U32,
        RANGE_U64,
        RANGE_FLT,
        RANGE_DBL,
        Constant,
        RS,
        Maximum,
        Multiply,
        CTC,
        TriggerSr,
        Выход,
        ToFloat,
        WriteToFB,
        SB,
        OutputModule,
        ElementNetReading,
        FbAnd,
        FbOr,
        FbNot,
        FbXor,
        FbAdd,
        FbSub,
        FbMul,
        FbDiv,
        FbMod,
        FbCmpEqu,
        FbCmpGrt,
        FbSHL,
        FbSHR,
        FbDC32,
        FbCD32,
        EXTRACT_B,
        PUTBIT_B,
        DECODE16,
        TO,
        FROM,
        INTI,
        IFOR,
        INTEG_SUM,
        InputVariable,
        LOAD_K_INT,
        LOAD_K_TARGET_TOLERANCE,
        SET_SC_IN_VALUE,
        STOP,
        DD,
        LoadVarConst,
        StoreVarConst,
        BitwiseRightShiftConst,
        AndConst,
        ToBitConst,
        GetVariable,
        SetVariable,

        /// <summary>The block of events, whose variables include the event service variables.</summary>
        FBEvents,

        /// <summary>The real-time clock: its inputs are the packed times of switching on and off.</summary>
        Clock,

        /// <summary>The week clock: the packed times of day of switching on and off, and the days of the week.</summary>
        ClockWeek,

        /// <summary>The counter CT, as saved projects name its block.</summary>
        CT = CTC,

        /// <summary>The counter CTN, as saved projects name its block.</summary>
        CTN = CTCFB,

        /// <summary>The conversions to a bit, an integer and a real, as saved projects name the blocks that the toolbar builds.</summary>
        TO_BIT = NOT,
        TO_INT = ToInt,
        TO_FLOAT = ToFloat,

        /// <summary>Reading a field of a block (Read FB): a load, as saved projects name its block.</summary>
        Загрузить = LD,

        /// <summary>Writing a field of a block (Write FB): a store, as saved projects name its block.</summary>
        Сохранить = ST,

        /// <summary>The store variable that the compiler writes a line's value to (LDN), and a feedback line's (Register).</summary>
        LDN = StoreVariable,
        Register = StoreVariable,

        /// <summary>The net writing element's block (INS5), which its property and its variable's references take as scattered writing.</summary>
        INS5 = ScatteredWriting,

        /// <summary>The select block and the compare blocks EQ, GT and CHK_INT32, as saved projects name them.</summary>
        SEL_AI = SEL,
        CMP_AI = FbCmpEqu,
        LIMIT_AI = FbCmpGrt,
        RANGE_AI = CHK_INT32
    }

    /// <summary>Memory area that holds a program variable.</summary>
    public enum StorageType
    {
        Global,
        Net,
        Preserving,
        Internal,
        ModbusInput,
        ModbusHolding,
        InputDiscreteReg,
        Retain,
        Ram,
        HoldingReg,
        Timer,
        Variable,
        local,
        NotSet,
        Rom,
        SystemRetain,
        SystemRam,
        VisualizationRam,
        UserVariable,
        UserVariableIO,
        Remote,
        RAM,
        VisualizationRamMemory,
        Calculation,
        Default,
        NetworkReading,
        NetworkWriting,
        FromDevice,
        None,

        /// <summary>A controller's remote variable, which the Modbus master's container fills and empties, as its node is added and as it is linked: another name of <see cref="Remote"/>.</summary>
        TemporaryStorage = Remote,
        /// <summary>That variable as the master's container nodes are kept and looked up by its location: another name of <see cref="Remote"/>.</summary>
        SlaveModeVariables = Remote,

        /// <summary>
        /// The retained memory that a controller's logic container takes its inputs in, writable from outside: the storage of
        /// an additional input variable, the logic container's input that it links (Std), the writable node it finds (Ee) and
        /// the input it is looked up as: other names of <see cref="Retain"/>.
        /// </summary>
        Std = Retain,
        Ee = Retain,
        Input = Retain,

        /// <summary>
        /// The memory that a controller's logic container gives its outputs in, read-only from outside: the storage of an
        /// additional output variable (Static), the logic container's output that it links (Out), the read-only node it
        /// finds and the output it is looked up as: other names of <see cref="Ram"/>.
        /// </summary>
        Static = Ram,
        Out = Ram,
        Output = Ram
    }

    /// <summary>What a reference does with the variable it points at; reading and writing are flags that combine.</summary>
    [Flags]
    public enum ReferenceAction
    {
        Read = 1,
        Write = 2,
        ReadWrite = Read | Write,
        Both,
        SimpleUpdate,
        ProtectedUpdate,
        None,
        DimContext,
        Init,
        Listener,
        Nope,
        Bidirectional,
        AddReference,
        InputOutput,
        In,
        Out,
        Reading
    }

    /// <summary>Modbus function that reads a network variable.</summary>
    public enum Rs485ReadFunction
    {
        NoFunction,
        F01,
        F02,
        F03,
        F04,
        ReadCoils,
        ReadHoldingRegisters,

        /// <summary>No function, under the name the network variables' models check it by.</summary>
        None = NoFunction,
        Undefined = ReadHoldingRegisters + 2,
        _0x01,
        _0x02,
        _0x03,
        _0x04
    }

    /// <summary>Modbus function that writes a network variable.</summary>
    public enum Rs485WriteFunction
    {
        NoFunction,
        F05,
        F06,
        F15,
        F16,
        WriteCoil,
        WriteSingleRegister,
        WriteMultipleRegisters,

        /// <summary>No function, under the name the network variables' models check it by.</summary>
        None = NoFunction,
        Undefined = WriteMultipleRegisters + 2,
        _0x05,
        _0x06,
        _0x0F,
        _0x10
    }

    /// <summary>How a device is calibrated.</summary>
    public enum TypeCalibration
    {
        Factory,
        ChannelAdjust,
        TableUsing,
        AdcDetails,
        AdcDetailsEx,
        DatDetails,
        PrmDetails,
        ModuleCalibrationWithDat,
        NotCalibration
    }

    /// <summary>The kind of an output as the device names it in its POU parameter: discrete, or analog (two names of the older and newer devices).</summary>
    public enum TypeOutputEnum
    {
        TOE_DISC,
        TOE_ANLG,
        TOE_ANALOG
    }
}
