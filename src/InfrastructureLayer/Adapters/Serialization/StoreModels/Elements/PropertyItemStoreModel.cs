/*
 * Stores one property item of a macro: its name, the path of element ids leading to its parent
 * element, and a default value. The default value is kept as whichever macro property store model
 * MacroPropertyTranslator returns for it.
 */
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;
using System;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements
{
    public class PropertyItemStoreModel
    {
        public string Name { get; init; }
        /// <summary>
        /// A flat Guid array taken from NestedElementPath.GetValue, which is wrapped in a new
        /// NestedElementPath again on rebuild.
        /// </summary>
        public Guid[] PathToParentElement { get; init; }
        public BaseMacroPropertyStoreModel DefaultValue { get; init; }

        internal static PropertyItemStoreModel From(PropertyItemSnapshot snapshot) => new PropertyItemStoreModel() { 
            Name = snapshot.Name,
            DefaultValue = MacroPropertyTranslator.To(snapshot.DefaultValue),
            PathToParentElement = snapshot.PathToParentElement.GetValue().ToArray()
        };

        public PropertyItemSnapshot CreatePropertyItemSnapshot() => new(Name, new NestedElementPath(this.PathToParentElement), MacroPropertyTranslator.From(this.DefaultValue));
    }
}
