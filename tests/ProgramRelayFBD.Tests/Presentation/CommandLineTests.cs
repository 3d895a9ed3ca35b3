using System;
using System.Collections.Generic;
using System.Threading.Tasks;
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
            var parser = new CommandLineParser(new[] { "-hide", "first.fbd", "second.fbd", "/pipe:remote" });
            var done = new List<string>();

            parser.AddOpenFileCommand(() => { done.Add("open " + parser.FileName); return Task.CompletedTask; });
            parser.AddInfoLineCommand(() => { done.Add("info"); return Task.CompletedTask; });
            parser.AddPipeLineCommand(name => done.Add("pipe " + name));
            await parser.ExecuteLoadedUiCommands();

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
            Assert.Empty(done);
        }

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
}
