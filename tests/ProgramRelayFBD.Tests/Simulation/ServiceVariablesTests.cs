/*
 * Checks relay 12's clock service variables against a project built from its shipped description.
 * The first test starts a simulation inside the project's drawing view and moves the simulated
 * clock. It then generates the program and reads the hours variable two ways: directly from the
 * program and through the simulation's watch list. The second test fills a watch list with no
 * scheme element at all, gives its only row a service variable, and expects no value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Presenters;
using Xunit;

namespace ProgramRelayFBD.Tests.Simulation
{
    /// <summary>
    /// Relay 12's clock service variables: a new project lists those its description gives, and one read on the scheme is
    /// the relay's own variable of that name, which takes the simulated date's field while the scheme simulates.
    /// </summary>
    public class ServiceVariablesTests
    {
        [Fact]
        public void ClockServiceVariableReadOnTheScheme_IsTheRelaysVariable_WithTheSimulatedHour()
        {
            var relay12 = ShippedDevices.Load("relay12.tag");
            var project = ProjectFactory.Create(relay12, new NoNetworkDevices(), null, null, null, null);
            using var view = new DrawingView(null, null, project, null, null);
            var dates = new SimulatorDateTimeProvider();
            var simulation = new DrawingSimulationService(new DebuggingSettingsViewModel(), new VariablesWatchViewModel(), dates, null, null);
            view.ServiceManager.AddService(simulation);
            simulation.Start();
            // The clock is set after the simulation starts and before the program is generated, so
            // 7:59:59 gives the hour of 7 that the checks below expect.
            dates.ResetTo(new DateTime(2026, 3, 2, 7, 59, 59));

            var services = project.GetVariableDescriptors().OfType<ServiceVariableInfo>().ToList();
            Assert.Equal(new[] { "Seconds", "Minutes", "Hours", "Day", "Month", "Year" }, services.Select(item => item.NameVariable));
            // Index 2 is Hours, in the order the assertion above fixes.
            var hours = services[2];
            var element = VariableElementFactory.Instance.CreateElementByVariableInfo(hours, false);
            project.ActiveLayer.AddChild(element);
            ((IVariableDescriptorContainer)element).SetVariableDescriptor(null, hours);
            var program = new GeneratorDefaultFactory(null).CreateGenerator(relay12).CreateProgram();

            var variable = hours.GetRealVariable(program);

            Assert.Equal("RTC.hour", variable.Template.Name);
            // The value is raw bytes; BitConverter reads the first four in the machine's byte
            // order as an Int32, 7 here.
            Assert.Equal(7, BitConverter.ToInt32(variable.Value, 0));
            simulation.SetCurrentProgram(program);
            simulation.AddVariablesToWatchList(new[] { hours });
            Assert.Equal(7, Convert.ToInt32(simulation.WatchViewModel.SourceVariables[0].Value));
        }

        [Fact]
        public void ClockServiceVariableNoElementReads_JoinsTheWatchListWithoutAValue()
        {
            var relay12 = ShippedDevices.Load("relay12.tag");
            var project = ProjectFactory.Create(relay12, new NoNetworkDevices(), null, null, null, null);
            var watchList = new VariablesWatchViewModel();
            // An empty variable list still leaves one row, the empty row that Single below relies
            // on.
            watchList.InitializeVariables(new BaseVariableInfo[0], new GeneratorDefaultFactory(null).CreateGenerator(relay12).CreateProgram());

            // As the row's variable picker sets the variable chosen in the watch list's empty row.
            watchList.SourceVariables.Single().SetVariableDescriptor(null, project.GetVariableDescriptors().OfType<ServiceVariableInfo>().First());

            Assert.Null(watchList.SourceVariables.Single().Value);
        }
    }
}
