/*
 * Checks CommandLineParser and PipeCommandFactory through their public calls only. The
 * start-option tests build a parser over an argument array and register open-file, info-line and
 * pipe callbacks that append to a list. They then run ExecuteLoadedUiCommands and compare the
 * list, so both which callbacks run and their order are checked. The pipe tests feed single text
 * lines to CreatePipeCommands with a recording IPipeCommands and compare the requests it records.
 * ToList enumerates each returned sequence, so requests or exceptions raised during enumeration
 * reach the test.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Helper;
using Xunit;

namespace ProgramRelayFBD.Tests.Presentation
{
    /// <summary>
    /// The program's start options: the first argument that is not a switch is the project to open, switches
    /// start with '/' or '-', and the commands the main window registers run in order once it is loaded.
    /// </summary>
    public class CommandLineTests
    {
        [Fact]
        public async Task ProjectAndPipe_RunInTheOrderTheyWereAdded()
        {
            // Switches sit on both sides of the file names. Only first.fbd, the first non-switch
            // argument, is expected to be opened; second.fbd never appears in the result.
            var parser = new CommandLineParser(new[] { "-hide", "first.fbd", "second.fbd", "/pipe:remote" });
            var done = new List<string>();

            // The callback reads parser.FileName when it runs, so the recorded text shows the name
            // the parser holds at execution time.
            parser.AddOpenFileCommand(() => { done.Add("open " + parser.FileName); return Task.CompletedTask; });
            // "info" is missing from the expected list, so with these arguments the info-line
            // callback is registered but never run.
            parser.AddInfoLineCommand(() => { done.Add("info"); return Task.CompletedTask; });
            // The switch "/pipe:remote" is expected to hand the text after the colon, "remote", to
            // this callback.
            parser.AddPipeLineCommand(name => done.Add("pipe " + name));
            await parser.ExecuteLoadedUiCommands();

            // "-hide" sets IsHide, so a '-' prefix is read the same as '/'.
            Assert.True(parser.IsHide());
            Assert.False(parser.IsTestUpdate());
            Assert.Equal(new[] { "open first.fbd", "pipe remote" }, done);
        }

        [Fact]
        public async Task NoArguments_RegisterNothingButAnEmptyPipe()
        {
            var parser = new CommandLineParser(Array.Empty<string>());
            var done = new List<string>();

            parser.AddOpenFileCommand(() => { done.Add("open"); return Task.CompletedTask; });
            parser.AddInfoLineCommand(() => { done.Add("info"); return Task.CompletedTask; });
            parser.AddPipeLineCommand(name => done.Add("pipe"));
            await parser.ExecuteLoadedUiCommands();

            Assert.Null(parser.FileName);
            Assert.False(parser.IsHide());
            // With no "/pipe" switch, even the pipe callback is never invoked.
            Assert.Empty(done);
        }

        /// <summary>
        /// No colon, an empty name and two colons each make AddPipeLineCommand throw at
        /// registration, before anything executes.
        /// </summary>
        [Theory]
        [InlineData("/pipe")]
        [InlineData("/pipe:")]
        [InlineData("/pipe:a:b")]
        public void MalformedPipeSwitch_IsRejected(string argument)
        {
            var parser = new CommandLineParser(new[] { argument });

            Assert.Throws<ArgumentException>(() => parser.AddPipeLineCommand(name => { }));
        }
    }

    /// <summary>
    /// The remote-control commands that another program writes on the named pipe: each line names one command and its
    /// arguments; the main window's presenter gets the port settings or the file that the line gives.
    /// </summary>
    public class PipeCommandTests
    {
        [Fact]
        public void EachCommandLine_AsksForItsCommandWithItsArguments()
        {
            var commands = new RecordingPipeCommands();
            var factory = new PipeCommandFactory();

            // The lower-case name still maps to the connect request, so command names match
            // regardless of case. "/bps:9600" is recorded through the settings' bPS value as
            // baud_9600.
            factory.CreatePipeCommands("connecttodevice /port:COM3 /bps:9600", commands).ToList();
            // The path contains a space yet arrives whole, so everything after the command name is
            // taken as one file name.
            factory.CreatePipeCommands("OPENPROJECT C:\\projects\\my project.owle", commands).ToList();
            // Leading and trailing spaces are expected to be trimmed from both the command and the
            // file name.
            factory.CreatePipeCommands(" STOREPROJECT out.owle ", commands).ToList();
            factory.CreatePipeCommands("EXIT", commands).ToList();

            Assert.Equal(new[] { "connect COM3 baud_9600", "open C:\\projects\\my project.owle", "store out.owle", "exit" }, commands.Asked);
        }

        [Theory]
        [InlineData("RESET")]
        [InlineData("OPENPROJECT")]
        [InlineData("CONNECTTODEVICE /port:")]
        public void UnknownOrIncompleteCommand_IsRefused(string line)
        {
            var commands = new RecordingPipeCommands();

            Assert.ThrowsAny<Exception>(() => new PipeCommandFactory().CreatePipeCommands(line, commands).ToList());
            Assert.Empty(commands.Asked);
        }

        private sealed class RecordingPipeCommands : IPipeCommands
        {
            public List<string> Asked { get; } = new List<string>();

            public IPipeCommand GetExitCommand() => Record("exit");

            public IPipeCommand GetConnectToDeviceCommand(SettingSerialPort.SettingPort settings) => Record($"connect {settings.Port} {settings.bPS}");

            public IPipeCommand GetStoreProjectCommand(string fileName) => Record("store " + fileName);

            public IPipeCommand GetOpenProjectCommand(string fileName) => Record("open " + fileName);

            private IPipeCommand Record(string what)
            {
                Asked.Add(what);
                // Returns null because these tests read only Asked and never use the items the
                // factory yields.
                return null!;
            }
        }
    }
}
