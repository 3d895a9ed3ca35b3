/*
 * Keeps the project in step with whether the target device has a settable clock. Run raises a
 * domain event that adds a DateTimeModel to the project settings when the device can set time, or
 * removes that model type when it cannot. It then reinitializes the library for the active
 * document and adds or removes the project's clock service variables to match.
 * SetNeedUpdateProgram is called last, after settings and variables have changed.
 */
namespace ProgramRelayFBD.DomainLayer
{
    using ProgramRelayFBD.DomainLayer.Events;
    using ProgramRelayFBD.DomainLayer.Interfaces;
    using ProgramRelayFBD.Helper;
    using ProgramRelayFBD.Models;
    using System;
    using System.Collections.Generic;
    using Owen.ExternalInterfaces;
    using Owen.ProgrammableRelay;
    using System.Linq;
    using Owen.General;

    internal sealed class ClocksPlatformRule : IChangeTargetPlatformRule
    {
        readonly DrawingDocument _project;
        readonly IFormView _mainView;

        public ClocksPlatformRule(DrawingDocument project, IFormView mainView)
        {
            this._project = project ?? throw new ArgumentNullException(nameof(project));
            this._mainView = mainView;
        }

        public void Run(DeviceDescription deviceDescription)
        {
            bool isClocksAvailable = deviceDescription.CanSetTime;

            if (isClocksAvailable)
            {
                DomainEvents.Raise(new ModelForAddToProjectSettingsDiscoveredEvent(new DateTimeModel(this._mainView.Device)));
            }
            else
            {
                DomainEvents.Raise(new ModelToRemoveFromProjectSettingsDiscoveredEvent(typeof(DateTimeModel)));
            }

            // If DockManager is null, document is null and the library is not reinitialized;
            // DocumentManager itself is not null-checked.
            var document = this._mainView.DockManager?.DocumentManager.ActiveDocument;

            if (document is not null)
            {
                // The as cast passes null when the document's client is not an IViewPanel.
                this._mainView.LibraryPresenter.ReinitializeLibrary(document.Client as Owen.ExternalInterfaces.IViewPanel);
            }

            if (this._project is not null)
            {
                if (!isClocksAvailable)
                {
                    RemoveClockServiceVariables(this._project);
                }
                else
                {
                    // Candidate variables come from the device description, filtered by the
                    // current brand's targets source.
                    AddClockServiceVariables(this._project, deviceDescription.GetServiceVariableDescriptions(Brand.Current.GetTargetsSource()));
                }
            }

            this._mainView.SetNeedUpdateProgram();
        }

        private static void RemoveClockServiceVariables(DrawingDocument project)
        {
            var clockVariableGetterType = typeof(ClockVariableGetter).FullName;

            // A service variable counts as a clock variable when its getter type equals the full
            // name of ClockVariableGetter, ignoring case.
            var existendVariableDescriptions = project.GetVariableDescriptors().OfType<ServiceVariableInfo>().Where(item => string.Equals(item.VariableDescriptor.VariableGetter.Type, clockVariableGetterType, StringComparison.OrdinalIgnoreCase));

            project.RemoveVariableDescriptors(existendVariableDescriptions);
        }

        private static void AddClockServiceVariables(DrawingDocument project, IEnumerable<VariableDescription> variableDescriptions)
        {
            var clockVariableGetterType = typeof(ClockVariableGetter).FullName;

            // Materialized into a list so that IndexOf below can search it; the search depends on
            // the descriptor type's equality.
            var existendVariableDescriptors = project.GetVariableDescriptors().OfType<ServiceVariableInfo>().Select(item => item.VariableDescriptor).ToList();

            // Keeps clock descriptions that are not already in the project and drops all others.
            // Example: if the device offers clock variables A and B and the project already holds
            // A, only B is added.
            var newVariableDescriptors = variableDescriptions.Where(item =>
                string.Equals(item.VariableGetter.Type, clockVariableGetterType, StringComparison.OrdinalIgnoreCase)
                    ? existendVariableDescriptors.IndexOf(item) < 0
                    : false
            );

            foreach (var description in newVariableDescriptors)
            {
                // Each new descriptor is wrapped with the project's UniqueId.
                project.AddVariableDescriptor(new ServiceVariableInfo(description, project.UniqueId));
            }
        }
    }
}
