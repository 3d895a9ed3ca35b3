/*
 * Keeps a static map from six element types to converter instances, built once when the class is
 * first used. It also offers a factory that creates a converter from a type by reflection. Each
 * subclass returns a dictionary that maps culture-specific resource strings to integers, reading
 * those strings through the shared ResourceManager. Callers look up Converters by element type and
 * then call GetListNameVariable with a culture.
 */
using System.Collections.Generic;
using System.Resources;
using System;
using System.Globalization;


namespace ProgramRelayFBD.ConvertersByWriteToFb
{
    /// <summary>
    /// Конвертер в FB
    /// </summary>
    internal abstract class BaseCreatorConverter
    {
        /// <summary>
        /// Shared by every subclass. GetString with a culture falls back along the resource culture
        /// chain when that culture has no entry of its own.
        /// </summary>
        protected static ResourceManager resources = new ResourceManager(typeof(Properties.Resources));
        #region собственность

        /// <summary>
        /// Коллекция, хранящая соответствие типа:элемента 
        /// и его абстрактного конвертера
        /// </summary>
        private static Dictionary<Type, BaseCreatorConverter> converters 
            = InitializeConverters();

        /// <summary>
        /// Список абстрактных конвертеров
        /// </summary>
        internal static Dictionary<Type, BaseCreatorConverter> Converters
        {
            get { return converters; }
        }

        #endregion

        #region методы

        /// <summary>
        /// Инициализация конвертеров
        /// </summary>
        /// <returns></returns>
        private static Dictionary<Type, BaseCreatorConverter> InitializeConverters()
        {
            // Entries are set through the indexer rather than Add, so a repeated key replaces the
            // earlier converter instead of throwing.
            var returnValue = new Dictionary<Type, BaseCreatorConverter>();
            returnValue[typeof(ElementTimerTON)] = new TonConverter();
            returnValue[typeof(ElementTimerTOF)] = new TofConverter();
            returnValue[typeof(ElementTimerTP)] = new TpConverter();
            returnValue[typeof(ElementCounterCTN)] = new CtnConverter();
            returnValue[typeof(ElementCounterCT)] = new CtConverter();
            returnValue[typeof(ElementBLINK)] = new BlinkConverter();
            return returnValue;
        }

        /// <summary>
        /// Фабричный метод, создающий конвертер по типу
        /// </summary>
        internal static BaseCreatorConverter Create(Type typeCreator)
        {
            // The type needs a public parameterless constructor. A type that does not derive from
            // BaseCreatorConverter fails the cast with InvalidCastException.
            return (BaseCreatorConverter) 
                Activator.CreateInstance(typeCreator);
        }

        /// <summary>
        /// Собрать словарь имен переменных
        /// </summary>
        internal abstract Dictionary<string, int> GetListNameVariable(CultureInfo culture);

        #endregion
    }
}
