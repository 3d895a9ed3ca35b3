using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Список имён переменных функционального блока, с которым связан элемент чтения (записи) значения ФБ:
    /// элемент записи предлагает записываемые переменные блока, элемент чтения - читаемые.
    /// </summary>
    public class ListVariableFB : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => true;

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var element = (context?.Instance as Element.PropertyElement)?.ParentElement;
            if (!(element?.GetLinkedElements().FirstOrDefault() is ElementBlock block))
                return new StandardValuesCollection(Array.Empty<string>());

            // The exact type is compared, as the property itself does.
            var names = element.GetType() == typeof(ElementStoreFB) ? block.StoreVariableFbNames : block.LoadVariableFbNames;
            return new StandardValuesCollection((names ?? new List<string>()).Where(name => !string.IsNullOrEmpty(name)).ToArray());
        }
    }
}
