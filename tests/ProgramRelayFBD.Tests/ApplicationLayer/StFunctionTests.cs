/*
 * Tests ST functions: a repository saved with Serialize and read into a new one with Deserialize,
 * what empty and null input do, compiling for a device without ST support, and showing a function
 * block's usage. CreateFunction gives each test a function with a new id, and FunctionEditors
 * records each id that the code asks to edit. Each test builds its own repositories and project.
 */
using System;
using System.Collections.Generic;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer.ElementBuilders;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using Xunit;

namespace ProgramRelayFBD.Tests.ApplicationLayer
{
    /// <summary>
    /// ST functions are kept with the project: saved with their signature and source, and opened again. A build (simulation,
    /// writing) of a device without ST support has none to compile.
    /// </summary>
    public class StFunctionTests
    {
        /// <summary>
        /// A new Guid on each call, so two functions made here never share an id.
        /// </summary>
        private static Function CreateFunction(string name) =>
            new Function(Guid.NewGuid(), new[] { new FunctionInput("IN1", VariableType.Bool), new FunctionInput("IN2", VariableType.Real) },
                new FunctionOutput(VariableType.Dword), name, "FUNC := IN1;");

        [Fact]
        public void SavedFunctions_ComeBackWithTheirSignatureAndSource()
        {
            var saved = new FunctionRepository();
            var function = CreateFunction("Scale");
            saved.Store(function);

            var opened = new FunctionRepository();
            // A separate repository stands for the project opened again, so only what Serialize
            // wrote can bring the function back.
            opened.Deserialize(saved.Serialize());

            var loaded = opened.LoadById(function.Id);
            Assert.NotNull(loaded);
            Assert.Equal("Scale", loaded.Name);
            Assert.Equal("FUNC := IN1;", loaded.SourceCode);
            // The whole inputs and output are compared, so their names and types (Bool, Real,
            // Dword) must come back unchanged.
            Assert.Equal(function.GetInputs(), loaded.GetInputs());
            Assert.Equal(function.Output, loaded.Output);
            Assert.Equal(function.LastModificationId, loaded.LastModificationId);
        }

        [Fact]
        public void AProjectWithoutFunctions_SavesNothing_AndOpeningNothingKeepsTheFunctions()
        {
            var repository = new FunctionRepository();
            // An empty repository saves null, not an empty string.
            Assert.Null(repository.Serialize());

            var function = CreateFunction("Kept");
            repository.Store(function);
            // Reading null, which is what an empty repository saved, must not clear the functions
            // already stored.
            repository.Deserialize(null);

            Assert.True(repository.Contains(function.Id));
        }

        [Fact]
        public void BuildForADeviceWithoutStSupport_AsksTheAddOnNothing()
        {
            // Relay 12 is built by the series 200 generator, whose build starts by compiling the ST functions; the add-on is
            // not installed here, so the program's proxy of it fails when asked.
            var relay12 = ShippedDevices.Load("relay12.tag");
            // The proxy is built on null, so any call that reaches it fails; the test passes only
            // if the relay12 build never calls it.
            var compileAll = new CompileAllFunctionsService(new StContextProcessorProxy(null!));

            // Record.Exception returns null when nothing is thrown.
            Assert.Null(Record.Exception(() => compileAll.Compile(new GeneratorDefaultFactory(null).CreateGenerator(relay12), new CompiledFunctionRepository())));
        }

        [Fact]
        public void UsageShownOnASchemeWithNoTab_OpensNoFunctionEditor()
        {
            var project = ProjectFactory.Create(ShippedDevices.Load("relay8.tag"), new NoNetworkDevices(), null, null, null, null);
            var function = CreateFunction("Scale");
            var block = StFunctionElement.Create(function.Name, function.Id, StFunctionElementDirectorFactory.Create(function), function.LastModificationId);
            project.ActiveLayer.AddChild(block);
            var editors = new FunctionEditors();

            new ShowUsageOnSchemeCommand(block, project, Fake.Of<IMainPresenter>(), editors).Execute();

            Assert.Empty(editors.Opened);
        }

        /// <summary>The function editors, which note each function opened.</summary>
        private sealed class FunctionEditors : IEditFunctionService
        {
            public List<Guid> Opened { get; } = new List<Guid>();

            /// <summary>
            /// Records the id and opens nothing.
            /// </summary>
            public void EditByFunctionId(Guid functionId) => Opened.Add(functionId);
        }
    }
}
