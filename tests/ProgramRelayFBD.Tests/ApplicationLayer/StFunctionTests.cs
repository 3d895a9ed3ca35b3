using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Factories;
using Owen.ProgrammableRelay.Series200;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using STContext.Messages.CommandResults;
using STContext.Messages.Commands;
using Xunit;

namespace ProgramRelayFBD.Tests.ApplicationLayer
{
    /// <summary>
    /// ST functions are kept with the project, compiled by the ST add-on into the program, and edited
    /// in the add-on's editor whose undo history the add-on reports.
    /// </summary>
    public class StFunctionTests
    {
        /// <summary>Answers each command with the result given for its type and keeps the commands it got.</summary>
        private sealed class AddOn : ICommandProcessor
        {
            private readonly Func<Command, CommandResult> _answer;

            public AddOn(Func<Command, CommandResult> answer)
            {
                _answer = answer;
            }

            public List<Command> Commands { get; } = new List<Command>();

            public CommandResult Handle(Command command)
            {
                Commands.Add(command);
                return _answer(command);
            }
        }

        private static Function CreateFunction(string name) =>
            new Function(Guid.NewGuid(), new[] { new FunctionInput("IN1", VariableType.Bool), new FunctionInput("IN2", VariableType.Real) },
                new FunctionOutput(VariableType.Dword), name, "FUNC := IN1;");

        private static Generator CreateGenerator(int stackCellSize) =>
            new GeneratorDefault(new DefaultGeneratorParametersFactory(new DeviceDescription { Architecture = new Architecture { StackCellSize = stackCellSize } }),
                null, new DetermineVariableStorageByReferences(), false);

        [Fact]
        public void SavedFunctions_ComeBackWithTheirSignatureAndSource()
        {
            var saved = new FunctionRepository();
            var function = CreateFunction("Scale");
            saved.Store(function);

            var opened = new FunctionRepository();
            opened.Deserialize(saved.Serialize());

            var loaded = opened.LoadById(function.Id);
            Assert.NotNull(loaded);
            Assert.Equal("Scale", loaded.Name);
            Assert.Equal("FUNC := IN1;", loaded.SourceCode);
            Assert.Equal(function.GetInputs(), loaded.GetInputs());
            Assert.Equal(function.Output, loaded.Output);
            Assert.Equal(function.LastModificationId, loaded.LastModificationId);
        }

        [Fact]
        public void AProjectWithoutFunctions_SavesNothing_AndOpeningNothingKeepsTheFunctions()
        {
            var repository = new FunctionRepository();
            Assert.Null(repository.Serialize());

            var function = CreateFunction("Kept");
            repository.Store(function);
            repository.Deserialize(null);

            Assert.True(repository.Contains(function.Id));
        }

        [Fact]
        public void CompiledFunctions_GoIntoTheRepositoryTheElementsAreBuiltFrom()
        {
            var id = Guid.NewGuid();
            var addOn = new AddOn(_ => new CompileFunctionsResult(new[] { new STContext.Messages.CompiledFunction(id, new byte[] { 1, 2, 3 }, 5, 2) }));
            var compiled = new CompiledFunctionRepository();

            new CompileAllFunctionsService(addOn).Compile(CreateGenerator(4), compiled);

            Assert.Equal(4, Assert.IsType<CompileFunctionsCommand>(Assert.Single(addOn.Commands)).StackCellSize);
            var function = compiled.LoadByUniqueId(id);
            Assert.Equal(new byte[] { 1, 2, 3 }, function.PCode);
            Assert.Equal(2, function.UsedStackDepth);
        }

        [Fact]
        public void ErrorsOfTheAddOnWhileCompiling_AreReportedAsCompilerErrors()
        {
            var addOn = new AddOn(_ => new ErrorResult(new InvalidOperationException("Line 3: unknown name")));

            var error = Assert.Throws<CompilerException>(() =>
                new CompileAllFunctionsService(addOn).Compile(CreateGenerator(4), new CompiledFunctionRepository()));

            Assert.Equal("Line 3: unknown name", error.Message);
        }

        [Fact]
        public void AnOpenedProject_HandsItsFunctionsToTheAddOn()
        {
            var repository = new FunctionRepository();
            var function = CreateFunction("Opened");
            repository.Store(function);
            var addOn = new AddOn(_ => SuccessfulResult.Instance);

            new InitializeFunctionsAfterDeserializationCommand(addOn, repository).Execute();

            var sent = Assert.IsType<InitializeFunctionsCommand>(Assert.Single(addOn.Commands)).Functions;
            Assert.Equal(function.Id, Assert.Single(sent).Id);
            Assert.Equal(new[] { "IN1", "IN2" }, sent[0].Inputs.Select(item => item.Name));
        }

        [Fact]
        public void TheEditorsUndoAndRedo_FollowWhatTheAddOnReports_AndAreAskedOfIt()
        {
            var functionId = Guid.NewGuid();
            var addOn = new AddOn(_ => SuccessfulResult.Instance);
            var document = new Document(functionId, new HistoryService(functionId, addOn));
            var history = document.GetHistoryService();
            var changeAvailability = new ChangeAvailabilityOfHistoryService();

            Assert.False(history.CanUndo());
            changeAvailability.ChangeUndoTo(true, document);
            changeAvailability.ChangeRedoTo(false, document);
            Assert.True(history.CanUndo());
            Assert.False(history.CanRedo());

            history.Undo();
            Assert.Equal(functionId, Assert.IsType<UndoCommand>(Assert.Single(addOn.Commands)).FunctionId);
        }
    }
}
