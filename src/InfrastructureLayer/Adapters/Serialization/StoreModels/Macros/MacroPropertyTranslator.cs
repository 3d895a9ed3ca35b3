/*
 * Maps runtime macro property values, which are untyped objects, to typed store models and back.
 * To chooses a model by the runtime type of the value. From chooses a factory method by the
 * model's type. A null value maps to null in both directions. Any unlisted type throws
 * NotSupportedException.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros
{
    public sealed class MacroPropertyTranslator
    {
        /// <summary>
        /// Перевод свойства макроэлемента в модель для сохранения в файл.
        /// </summary>
        /// <param name="property">Свойство макроэлемента.</param>
        /// <exception cref="NotSupportedException"></exception>
        internal static BaseMacroPropertyStoreModel To(object property)
        {
            // Switch arms are tested from top to bottom. A type placed after a base type it
            // derives from would never be matched, so keep the more specific types above
            // ValueProperty. Both ValueProperty and ValuePropertyEx go to
            // ValuePropertyStoreModel.From, each through its own overload. Only bool is handled as
            // a primitive. A Dictionary<string, ArrayProperty.PropertyItem> is split into its keys
            // and item snapshots. Keys and Values enumerate in the same order, so the two
            // sequences stay aligned.
            return property switch
            {
                TimeScale value => TimeScaleStoreModel.From(value),
                Owen.ProgrammableRelay.VariableType value => VariableTypePropertyStoreModel.From(value),
                ValuePropertyScale value => ValuePropertyScaleStoreModel.From(value),
                ValuePropertyClock value => ValuePropertyClockStoreModel.From(value),
                ValuePropertyWeek week => ValuePropertyWeekStoreModel.From(week),
                ValueProperty value => ValuePropertyStoreModel.From(value),
                ValuePropertyEx value => ValuePropertyStoreModel.From(value),
                List<ListPropertiesControl.Item> value => ListPropertiesControlItemsStoreModel.From(value),
                bool value => PrimitivePropertyStoreModel<bool>.From(value),
                System.Collections.Generic.Dictionary<string, ArrayProperty.PropertyItem> value => NestedMacroElementPropertyStoreModel.From(value.Keys, value.Values.Select(item => item.CreateSnapshot())),
                null => null,
                _ => throw new NotSupportedException(property.GetType().FullName)
            };
        }

        /// <summary>
        /// Перевод модели в формат свойства макроэлемента для использования в рантайме.
        /// </summary>
        /// <param name="storeModel">Модель, представляющая значения свойства, которую прочитали из файла.</param>
        /// <exception cref="NotSupportedException"></exception>
        internal static object From(BaseMacroPropertyStoreModel storeModel)
        {
            // The ValuePropertyStoreModel arm looks at Version: 0 rebuilds a ValueProperty, 1
            // rebuilds a ValuePropertyEx, and any other value throws. The nested-element arm pairs
            // name i with item i and builds a dictionary from them. Duplicate names make
            // ToDictionary throw ArgumentException. A PropertyItems array shorter than the names
            // throws IndexOutOfRangeException.
            return storeModel switch
            {
                TimeScaleStoreModel x => x.CreateTimeScale(),
                VariableTypePropertyStoreModel x => x.CreateVariableType(),
                ValuePropertyScaleStoreModel x => x.CreateValuePropertyScale(),
                ValuePropertyStoreModel x => x.Version switch
                {
                    0 => x.CreateValueProperty(),
                    1 => x.CreateValuePropertyEx(),
                    _ => throw new NotSupportedException()
                },
                ListPropertiesControlItemsStoreModel x => x.CreateListPropertyControlItems(),
                PrimitivePropertyStoreModel<bool> x => x.Value,
                NestedMacroElementPropertyStoreModel x => x.UniquePropertyNames.Select((item, i) => (item, x.PropertyItems[i])).ToDictionary(item => item.item, item => new ArrayProperty.PropertyItem(item.Item2.CreatePropertyItemSnapshot())),
                ValuePropertyClockStoreModel x => x.CreateValuePropertyClock(),
                ValuePropertyWeekStoreModel x => x.CreateValuePropertyWeek(),
                null => null,
                _ => throw new NotSupportedException(storeModel.GetType().FullName)
            };
        }
    }
}
