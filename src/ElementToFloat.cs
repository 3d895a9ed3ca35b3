/*
 * Defines a scheme element that converts its one input into a Real value. The director built by
 * CreateDirector declares a single input with no fixed type and a Real output. When the program is
 * built, the element emits a chain of conversion blocks chosen by the line type connected to its
 * input. An element is created either new from a title or restored through FromSnapshot, which
 * constructs it and then applies the snapshot state.
 */
using System;
using Nevron.GraphicsCore;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Класс "Преобразование в FLOAT"
    /// </summary>
    [Serializable]
    public class ElementToFloat : Element
    {
        internal const string TitleToFloat = "x→F";

        #region Конструкторы

       /// <summary>
       /// Leaves descriptor and property unassigned, unlike the titled constructor.
       /// </summary>
       public ElementToFloat() { }

        /// <summary>
        /// Конструктор класса "Преобразование в FLOAT"
        /// </summary>
        public ElementToFloat(string title)
            : base(title, CreateDirector(), new NPointF(0, 0), false, FB.ToFloat)
        {
            descriptor = Resources.String244;
            property = new PropertyElement(this);
        }

        /// <summary>
        /// Builds property from the snapshot; descriptor is not set here.
        /// </summary>
        private ElementToFloat(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot, ElementBaseDirector director)
            : base(snapshot, director)
        {
            property = new PropertyElement(this, snapshot);
        }

        #endregion

        #region Внутренние методы

        /// <summary>
        /// The element is constructed with a fresh director first, and only then is
        /// InitializeBySnapshot applied to the finished object.
        /// </summary>
        internal static ElementToFloat FromSnapshot(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot)
        {
            var result = new ElementToFloat(snapshot, CreateDirector());
            result.InitializeBySnapshot(snapshot);
            return result;
        }

        #endregion

        internal override string GetStyleName() => "WHITE";

        public override string ToString() => "TO_FLOAT";

        /// <summary>
        /// Only the first input port decides the output, because every branch returns. For example,
        /// a Byte line emits ToInt and then ToFloat, while an Integer or DWord line emits ToFloat
        /// alone. Each block is both run through the simulator table and appended to the program
        /// code.
        /// </summary>
        protected override void BuildToProgram(ProgramCode program, Owen.Compiling.ICompiler compiler, Owen.Compiling.ISynchronizationContext context)
        {
            foreach (PortConnection item in Ports)
            {
                if (item.TypePort is PortType.Input)
                {
                    switch (item.TypeLine)
                    {
                        case VariableType.Byte:
                            Simulator.Methods.Blocks[FB.ToInt].Invoke(program, null);
                            program.AddFunctionalBlockToCode(FB.ToInt);
                            break;
                        case VariableType.Integer:
                        case VariableType.DWord:
                            break;
                        default:
                            // Any other line type, Real included, returns before ToFloat, so
                            // nothing is emitted.
                            return;
                    }
                    Simulator.Methods.Blocks[FB.ToFloat].Invoke(program, null);
                    program.AddFunctionalBlockToCode(FB.ToFloat);
                    return;
                }
            }
        }

        #region Приватные методы

        /// <summary>
        /// Every caller here omits the argument, so the input type is always the cast -1 value. The
        /// output is fixed to Real.
        /// </summary>
        private static SimpleFunctionsDirector CreateDirector(VariableType inputType = (VariableType)(-1))
        {
            return new SimpleFunctionsDirector(
                ElementBuilder.Instance,
                new[] { new InputDescription(string.Empty, inputType, true, null, true) },
                new Tuple<string, VariableType>(string.Empty, VariableType.Real), false);
        }

        #endregion
    }
}
