/*
 * Tests how projects are saved and opened, using the program's own types. DetermineStorageFormat
 * is checked by file extension, with unknown extensions rejected. Store models are sent through
 * JSON with the converters from Options, so base-typed arrays come back as their concrete kinds
 * and object values come back as plain values. SerializationPresenter's save paths run with small
 * test classes for the Save dialog and the final file writer. The last test round-trips a new
 * project's discrete output through ElementTranslator and the element converters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceDifferences;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using Xunit;

namespace ProgramRelayFBD.Tests.Infrastructure
{
    /// <summary>
    /// Saving and opening a project rest on these rules: the file name picks the storage format,
    /// references to outer variables come back as the kind they were saved as, a variable's
    /// default value (typed object) comes back as a plain value, a Save dialog cancelled leaves
    /// a new project as it was, and a Save As refused leaves the project the file it had.
    /// </summary>
    public class ProjectSerializationTests
    {
        /// <summary>
        /// A fresh options object per call. One converter handles object-typed values, and the
        /// other two handle the base store types of variable references and device differences.
        /// </summary>
        private static JsonSerializerOptions Options() => new()
        {
            Converters = { new ObjectToInferredTypesConverter(), new ExternalVariableReferenceConverter(), new DeviceDifferencesConverter() }
        };

        [Theory]
        [InlineData("project.owle", StorageFormat.Json)]
        [InlineData("project.aql", StorageFormat.Json)]
        [InlineData("project.owl", StorageFormat.Binary)]
        public void ProjectFileName_ChoosesTheStorageFormat(string fileName, StorageFormat expected)
        {
            Assert.Equal(expected, new DetermineStorageFormat().DetermineByProjectFileName(fileName));
        }

        [Fact]
        public void FileNamesOfOtherKinds_AreRefused()
        {
            var determine = new DetermineStorageFormat();

            // ".txt" is not a project extension, so the project method rejects it.
            Assert.Throws<NotSupportedException>(() => determine.DetermineByProjectFileName("project.txt"));
            // The macro template method keeps its own list: ".owle" is accepted for projects but
            // rejected here, while ".tpl" gives Binary.
            Assert.Throws<NotSupportedException>(() => determine.DetermineByMacroTemplateFileName("macro.owle"));
            Assert.Equal(StorageFormat.Binary, determine.DetermineByMacroTemplateFileName("macro.tpl"));
        }

        [Fact]
        public void ExternalVariableReferences_ComeBackAsTheKindTheyWereSavedAs()
        {
            Guid variable = Guid.NewGuid(), device = Guid.NewGuid(), remote = Guid.NewGuid();
            // The array is typed as the base class, so both the serializer and the deserializer go
            // through the base type's converter rather than each concrete type.
            BaseExternalVariableReferenceStoreModel[] saved =
            {
                new VariableReferenceFromContainerStoreModel
                {
                    BindingVariableUniqueId = variable, DeviceInstanceId = device, ReferenceAction = 2, ParameterTypeSize = 4,
                    ParameterThatLinkedWithVariableModel = new ParameterThatLinkedWithVariableStoreModel
                    {
                        ParameterUniqueId = 17, ParameterMinValue = "0", ParameterMaxValue = "100",
                        ParameterPathModel = new ParameterPathStoreModel { ContainerName = "AI1", ParameterName = "Filter", PathFromCatalogNames = "Inputs/AI1" }
                    }
                },
                new VariableReferenceFromMasterModbusStoreModel { BindingVariableUniqueId = variable, RemoteVariableModelUId = remote, ReferenceAction = 1 }
            };

            var json = JsonSerializer.Serialize(saved, Options());
            var loaded = JsonSerializer.Deserialize<BaseExternalVariableReferenceStoreModel[]>(json, Options())!;

            // IsType requires the exact type, so a base-class object carrying the same values
            // would fail.
            var fromContainer = Assert.IsType<VariableReferenceFromContainerStoreModel>(loaded[0]);
            Assert.Equal(variable, fromContainer.BindingVariableUniqueId);
            Assert.Equal(device, fromContainer.DeviceInstanceId);
            Assert.Equal(2, fromContainer.ReferenceAction);
            Assert.Equal(4, fromContainer.ParameterTypeSize);
            // Nested values two levels deep, down to the parameter path, show the converter writes
            // the whole object graph.
            Assert.Equal(17, fromContainer.ParameterThatLinkedWithVariableModel.ParameterUniqueId);
            Assert.Equal("100", fromContainer.ParameterThatLinkedWithVariableModel.ParameterMaxValue);
            Assert.Equal("Inputs/AI1", fromContainer.ParameterThatLinkedWithVariableModel.ParameterPathModel.PathFromCatalogNames);

            var fromMaster = Assert.IsType<VariableReferenceFromMasterModbusStoreModel>(loaded[1]);
            Assert.Equal(remote, fromMaster.RemoteVariableModelUId);
            Assert.Equal(1, fromMaster.ReferenceAction);
        }

        [Fact]
        public void DeviceSettingsThatDifferFromTheDefaults_ComeBackByKind()
        {
            BaseDeviceDifferencesStoreModel[] saved =
            {
                new ContainerChangesStoreModel
                {
                    ContainerName = "AI1",
                    ValueModels = new[] { new DescriptionNodeValueStoreModel { Name = "Filter", PropertyName = "Value", ParameterId = 7, Value = "20" } }
                },
                new LinkerStoreModel { Action = LinkerChangeAction.Remove, ContainerName = "AO1", ParameterId = 9, Modifier = "m", Value = "1" }
            };

            var json = JsonSerializer.Serialize(saved, Options());
            var loaded = JsonSerializer.Deserialize<BaseDeviceDifferencesStoreModel[]>(json, Options())!;

            var container = Assert.IsType<ContainerChangesStoreModel>(loaded[0]);
            Assert.Equal("AI1", container.ContainerName);
            Assert.Equal("20", Assert.Single(container.ValueModels).Value);
            var linker = Assert.IsType<LinkerStoreModel>(loaded[1]);
            Assert.Equal(LinkerChangeAction.Remove, linker.Action);
            Assert.Equal(9, linker.ParameterId);
            Assert.Equal("AO1", linker.ContainerName);
        }

        /// <summary>
        /// Three rejected shapes: an object with no discriminator, an unknown discriminator value
        /// 3, and an array where an object belongs.
        /// </summary>
        [Theory]
        [InlineData("{\"BindingVariableUniqueId\":\"00000000-0000-0000-0000-000000000001\"}")]
        [InlineData("{\"Discriminator\":3}")]
        [InlineData("[1]")]
        public void ExternalVariableReference_WithoutAKnownDiscriminator_IsRejected(string json)
        {
            Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<BaseExternalVariableReferenceStoreModel>(json, Options()));
        }

        [Fact]
        public void DefaultValues_ComeBackAsPlainValues()
        {
            // Values of several types in one List<object>, so each one goes through the object
            // converter.
            var saved = new List<object> { 42, 2.5f, true, "text", new DateTime(2024, 5, 6, 7, 8, 9) };

            var loaded = JsonSerializer.Deserialize<List<object>>(JsonSerializer.Serialize(saved, Options()), Options())!;

            // The integer saved as an int comes back as a long, so it must be compared with 42L.
            Assert.Equal(42L, loaded[0]);
            Assert.Equal(2.5f, loaded[1]);
            Assert.Equal(true, loaded[2]);
            Assert.Equal("text", loaded[3]);
            // The date comes back as a DateTime rather than as the string it was written as.
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), loaded[4]);
        }

        [Fact]
        public async Task SaveDialogOfANewProjectCancelled_LeavesTheProjectAsItWas_WithNoErrorShown()
        {
            // A document built for an empty device description.
            var document = new DrawingDocument.Builder<DrawingDocument>(new DeviceDescription()).GetResult();
            // A newly created project has no file name, so saving it has to ask for one.
            var project = OpenedOrCreatedProject.CreateNewProject(document);
            // The dictionary key names the Project getter, so the fake view answers Project with
            // this project.
            var window = Fake.Of<ISerializationView>(new Dictionary<string, object> { ["get_Project"] = project });
            // The same dialog object goes both to the Save As processor and to the presenter.
            var dialog = new SaveDialogCancelled();
            var presenter = new SerializationPresenter(window, Fake.Of<IInitializeElementService>(), Fake.Of<IMessageStreamOut>(), null!, null!, null!,
                new SaveProjectAsCommandProcessor(dialog, window, null!), null!, dialog);
            Exception? shown = null;

            // File > Save of a project never saved asks where it goes (Form1.OnSaveProject).
            await Task.WhenAny(presenter.SaveProject(document, true).HandleException(error => shown = error));

            // shown stays null only if the cancellation thrown by the dialog never reaches the
            // error callback.
            Assert.Null(shown);
            // The project's file name is still unset after the cancelled dialog.
            Assert.Null(project.FileName);
        }

        /// <summary>The Save dialog closed with Cancel: the program's dialog service tells it so.</summary>
        private sealed class SaveDialogCancelled : IShowSaveFileDialog
        {
            /// <summary>
            /// The dialog service reports Cancel by throwing OperationCanceledException rather than
            /// by returning a name.
            /// </summary>
            public string Show(string title, string filter, int filterIndex, IWin32Window owner) => throw new OperationCanceledException();
        }

        [Theory]
        [InlineData("project.owle")]
        [InlineData(null)]
        public async Task SaveAsIntoAMissingFolder_LeavesTheProjectTheFileItHad_WhichSaveWrites(string? file)
        {
            var document = new DrawingDocument.Builder<DrawingDocument>(new DeviceDescription()).GetResult();
            // With the null case the project starts with no file name, as a never-saved project
            // does.
            var project = OpenedOrCreatedProject.FromFileName(file!, document);
            var window = Fake.Of<ISerializationView>(new Dictionary<string, object> { ["get_Project"] = project });
            // The first answer lies in a folder that does not exist; the second is used only if
            // the dialog is asked again.
            var dialog = new SaveDialogAnswering("/nonexistent/x.owle", "new.owle");
            var files = new FileWriter();
            var presenter = new SerializationPresenter(window, Fake.Of<IInitializeElementService>(), Fake.Of<IMessageStreamOut>(), null!, null!, null!,
                new SaveProjectAsCommandProcessor(dialog, window, files), null!, dialog);

            // WhenAny finishes without rethrowing, so the DirectoryNotFoundException from the
            // writer does not fail the test.
            await Task.WhenAny(presenter.SaveProject(document, true));
            // The save chain has marked the document saved before its file was refused, so File > Save is a plain save.
            await presenter.SaveProject(document, false);

            // With "project.owle": Save As writes "/nonexistent/x.owle" and is refused, then the
            // plain save writes "project.owle". With null, the plain save has no file, so it asks
            // the dialog again, gets "new.owle" and writes that.
            Assert.Equal(new[] { "/nonexistent/x.owle", file ?? "new.owle" }, files.Written);
            // The refused name is never kept: the project keeps the file it had, or takes the one
            // its later save wrote.
            Assert.Equal(file ?? "new.owle", project.FileName);
        }

        /// <summary>The Save dialog answered with the given file names in turn.</summary>
        private sealed class SaveDialogAnswering : IShowSaveFileDialog
        {
            /// <summary>
            /// The answers are handed out in order; Dequeue throws if the dialog is asked more
            /// times than there are answers.
            /// </summary>
            private readonly Queue<string> _names;

            public SaveDialogAnswering(params string[] names) => _names = new Queue<string>(names);

            public string Show(string title, string filter, int filterIndex, IWin32Window owner) => _names.Dequeue();
        }

        /// <summary>The end of the save chain: writes the project's file, which a missing folder refuses.</summary>
        private sealed class FileWriter : ISaveProjectCommandProcessor
        {
            public List<string> Written { get; } = new();

            public Task Handle(SaveProjectCommand command)
            {
                // The name is recorded before the folder check, so refused writes show up in
                // Written too.
                Written.Add(command.Project.FileName);
                // GetFullPath resolves a relative name such as "new.owle" against the current
                // directory, which exists; "/nonexistent/x.owle" has no folder, so a faulted task
                // is returned.
                return Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(command.Project.FileName))) ? Task.CompletedTask
                    : Task.FromException(new DirectoryNotFoundException());
            }
        }

        [Fact]
        public void DiscreteOutputOfANewProject_SavedAndOpened_KeepsTheTypeOfItsVariable()
        {
            // A new project's discrete outputs are built as File > New builds them: their pins carry the default type.
            var director = new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, 10f, default(VariableType), null, 10f);
            var output = ElementOutput.Create(new InOutDescription { Title = "Q1" }, 0, new NPointF(284.5f, 0), director);
            // Element store models need their own converters, not those from Options.
            var options = new JsonSerializerOptions { Converters = { new ElementConverter(), new PrimitiveConverter() } };

            // The output is turned into its store model, sent through JSON, and rebuilt; the empty
            // list gives the rebuild no (Element, Guid) pairs.
            var json = JsonSerializer.Serialize(ElementTranslator.To(output), options);
            var opened = ElementTranslator.From(JsonSerializer.Deserialize<BaseElementStoreModel>(json, options)!, new List<(Element, Guid)>());

            // The rebuilt element must be an ElementOutput whose variable keeps the type the saved
            // pin had.
            Assert.Equal(output.GetVariableDescriptor().TypeVariable, Assert.IsType<ElementOutput>(opened).GetVariableDescriptor().TypeVariable);
        }
    }
}
