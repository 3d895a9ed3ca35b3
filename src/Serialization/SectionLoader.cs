/*
 * Holds the names of the sections in a saved project and reads those sections from a stream.
 * GetSections rewinds a seekable stream, loads it with the Nevron PersistencyManager in binary
 * format and yields the sections one at a time. Because it is an iterator, nothing is read until
 * the caller starts enumerating, so the stream must stay open until then. The constructor stores
 * the project repositories and builds a DeserializeExternalReferencesService from the main form's
 * serialization presenter. The instance Load method always throws NotSupportedException.
 */
using System.Collections.Generic;
using System.IO;
using CommandProcessor;
using Nevron.Diagram.Extensions;
using Nevron.Serialization;
using Owen.ExternalInterfaces;
using Owen.General.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.PersistentSections;

namespace ProgramRelayFBD.Serialization
{
    /// <summary>
    /// Загрузчик секций
    /// </summary>
    public sealed class SectionLoader
    {
        #region Fields

        /// <summary>
        /// Имя секции свойств макроса
        /// </summary>
        internal const string NameSectionOwnerMacro = "Macro";

        /// <summary>
        /// Имя секции свойств базового документа проекта
        /// </summary>
        internal const string NameSectionDocument = "Document";
        
        /// <summary>
        /// Имя секции списка макросов
        /// </summary>
        internal const string NameSectionMacroes = "Macroes";
        /// <summary>
        /// Имя секции параметров модулей
        /// </summary>
        internal const string NameListModules = "Modules";
        /// <summary>
        /// Имя секции с экранными формами
        /// </summary>
        internal const string NameSectionScreens = "Screens";
        /// <summary>
        /// Имя секции с параметрами дополнительных функций, реализуемых без использования визуального элемента (не является в чистом виде 
        /// секцией визуального элемента).
        /// </summary>
        internal const string SectionNameDeviceOptions = "DeviceOptions";
        
        /// <summary>
        /// Имя секции с параметрами управления по Modbus.
        /// </summary>
        internal const string MasterModbusSectionName = "MasterModbus";
        
        /// <summary>
        /// Имя секции с информацией о внешних ссылках в программе на упаковки. 
        /// </summary>
        internal const string ExternalVariableReferencesSectionName = "LinkedContainerParameters";
        
        /// <summary>
        /// Имя секции с информацией о функциях на структурированном тексте.
        /// </summary>
        internal const string StFunctionsSectionName = "STFunctions";

        /// <summary>
        /// Read back through the MainForm property.
        /// </summary>
        private readonly IFormView _mainForm;
        private readonly IFunctionRepository _stFunctionRepository;
        private readonly IProjectSettingsModelRepository _deviceAdjustmentOptionsRepo;
        private readonly IDeviceTargetRepository _deviceTargetRepo;
        private readonly ICommandProcessor _stContextProcessor;
        private readonly IDrawingDocumentRepository _drawingDocumentRepo;
        private DrawingDocument _projectDocument;
        private readonly BaseSection _first;
        private readonly DeserializeExternalReferencesService _deserializeExternalReferences;

        #endregion

        #region Properties

        internal IFormView MainForm => _mainForm;

        public DrawingDocument ProjectDocument => _projectDocument;
		#endregion

        #region Constructors

        internal SectionLoader(IFormView mainForm, IFunctionRepository stFunctionRepository, IProjectSettingsModelRepository deviceAdjustmentOptionsRepo,
			IDeviceTargetRepository deviceTargetRepository, ICommandProcessor stContextProcessor,
			IContainerTemplateRepository containerTemplateRepository, IDrawingDocumentRepository drawingDocumentRepo)
        {
            _mainForm = mainForm;
            _stFunctionRepository = stFunctionRepository;
            _deviceAdjustmentOptionsRepo = deviceAdjustmentOptionsRepo;
            _deviceTargetRepo = deviceTargetRepository;
            // Only this argument is null-checked; a null mainForm fails later in this constructor
            // when its SerializationPresenter is read.
            _stContextProcessor = stContextProcessor ?? throw new System.ArgumentNullException(nameof(stContextProcessor));
            _drawingDocumentRepo = drawingDocumentRepo;
            _first = new ModuleSection(new MacroSection(null));
            _deserializeExternalReferences = new DeserializeExternalReferencesService(mainForm.SerializationPresenter, 
                deviceAdjustmentOptionsRepo, containerTemplateRepository);
        }

        #endregion

#pragma warning disable CA1822 // Пометьте члены как статические
        /// <summary>
        /// Every call throws NotSupportedException, whatever the arguments.
        /// </summary>
        internal void Load(NPersistentSection section, IProgressHost<int> progressHost,
            IMappingParameterRepository mappingParameterRepository, ApplicationLayer.ILibraryPresenter libraryPresenter)
        {
            throw new System.NotSupportedException();
        }

        internal static IEnumerable<NPersistentSection> GetSections(Stream stream)
        {
            // A fresh persistent document is attached, so the sections enumerated below come only
            // from this stream.
            var persistencyManager = new PersistencyManager { PersistentDocument = new NPersistentDocument() };
            // A non-seekable stream is read from its current position.
            if(stream.CanSeek)
                stream.Seek(0, SeekOrigin.Begin);
            persistencyManager.LoadFromStream(stream, PersistencyFormat.Binary);
            // Sections are yielded only after the whole stream is loaded, so a load failure
            // surfaces on the first MoveNext rather than at the call.
            foreach (var v in persistencyManager.PersistentDocument.Sections)
            {
                yield return v;
            }
        }
#pragma warning restore CA1822 // Пометьте члены как статические
    }
}
