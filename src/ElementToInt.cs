/*
 * Defines a scheme element that converts its one input into an Integer value. The element is
 * created new from a title or restored through FromSnapshot, which constructs it and then applies
 * the snapshot. During the build it emits at most one conversion block, chosen by the line type
 * connected to its first input port.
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
    /// Класс "Преобразование в INT"
    /// </summary>
    [Serializable]
    public class ElementToInt : Element
    {
        internal const string TitleToInt = "x→I";

        #region Конструкторы

       /// <summary>
       /// Leaves descriptor and property unassigned, unlike the titled constructor.
       /// </summary>
       public ElementToInt() { }

        /// <summary>
        /// Конструктор класса "Преобразование в INT"
        /// </summary>
        public ElementToInt(string title)
            : base(title, CreateDirector(), new NPointF(0, 0), false, FB.ToInt)
        {
            descriptor = Resources.String122;
            property = new PropertyElement(this);
        }

        /// <summary>
        /// Builds property from the snapshot; descriptor is not set here.
        /// </summary>
        private ElementToInt(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot, ElementBaseDirector director)
            : base(snapshot, director)
        {
            property = new PropertyElement(this, snapshot);
        }

        #endregion

        #region Внутренние методы

        /// <summary>
        /// Construction with a fresh director comes first; InitializeBySnapshot runs on the
        /// finished object.
        /// </summary>
        internal static ElementToInt FromSnapshot(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot)
        {
            var result = new ElementToInt(snapshot, CreateDirector());
            result.InitializeBySnapshot(snapshot);
            return result;
        }

        #endregion

        internal override string GetStyleName() => "WHITE";

        public override string ToString() => "TO_INT";

        /// <summary>
        /// Each block is both run through the simulator table and appended to the program code. For
        /// example, Byte emits ToInt and Real emits RealToInt. Integer, DWord and any other type
        /// emit nothing.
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
                        case VariableType.Real:
                            Simulator.Methods.Blocks[FB.RealToInt].Invoke(program, null);
                            program.AddFunctionalBlockToCode(FB.RealToInt);
                            break;
                    }
                    // Returns after the first input port whether or not a block was emitted, so
                    // later ports are never looked at.
                    return;
                }
            }
        }

        #region Приватные методы

        /// <summary>
        /// The input type is the cast -1 value and the output is Integer.
        /// </summary>
        private static SimpleFunctionsDirector CreateDirector()
        {
            return new SimpleFunctionsDirector(
                ElementBuilder.Instance,
                new[] { new InputDescription(string.Empty, (VariableType)(-1), true, null, true) },
                new Tuple<string, VariableType>(string.Empty, VariableType.Integer), false);
        }

        #endregion
    }
}
