/*
 * Stores an InputDescription's name, visibility, value type and primitive name, and rebuilds one
 * from them.
 */
using ProgramRelayFBD.Factories.ElementBuilders;
using Owen.ProgrammableRelay;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements
{
    public class InputDescriptionStoreModel
    {
        public string Name { get; init; }
        public bool Visibled { get; init; }
        public int InputType { get; init; }
        public string PrimitiveName { get; init; }

        internal static InputDescriptionStoreModel From(InputDescription description) => new InputDescriptionStoreModel() {
            Name = description.Name,
            PrimitiveName = description.NameInputValuePrimitive,
            InputType = (int)description.InputType,
            Visibled = description.Visibled
        };

        /// <summary>
        /// The type integer goes back through Enum.ToObject. The fifth constructor argument is
        /// always passed as false, because no property here records it.
        /// </summary>
        public InputDescription CreateInputDescription() => new InputDescription(Name, (VariableType)Enum.ToObject(typeof(VariableType), InputType), Visibled, PrimitiveName, false);
    }
}
