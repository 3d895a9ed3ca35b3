/*
 * Front stage of the open-project chain. It stops device discovery, hands the actual load to the
 * next processor, then wires the loaded document into the main view: identifiers, the project
 * object, a modified-event handler, recent files, titles and a paste service. Device discovery is
 * restarted in finally whatever the outcome. Aggregate failures are flattened, each one is sent to
 * analytics and reported to the user, and the method then returns null instead of throwing.
 */
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using AQteck.InterfaceRs485.Models;
using Owen.ExternalInterfaces.DomainEvents;
using Owen.General;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.Analytics;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.Services.PasteToDiagram;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public sealed class OpenProjectProcessor : IOpenProjectCommandProcessor<OpenProjectCommand>
{
    private readonly ISerializationView _mainView;

    private readonly ImportComponentToProjectService _importComponentToProject;

    private readonly IOpenProjectCommandProcessor<OpenProjectCommand> _nextProcessor;

    public OpenProjectProcessor(ISerializationView mainView, ImportComponentToProjectService importComponentToProject, IOpenProjectCommandProcessor<OpenProjectCommand> nextProcessor)
    {
        _mainView = mainView;
        _importComponentToProject = importComponentToProject;
        _nextProcessor = nextProcessor ?? throw new ArgumentNullException("nextProcessor");
    }

    public async Task<DrawingDocument> Handle(OpenProjectCommand command)
    {
        try
        {
            await _mainView.Presenter.EndDiscoveringDevices();
            DrawingDocument document = await _nextProcessor.Handle(command).WithAggregatedExceptions();
            // The keys are copied into an array first, so FillingIdentificators receives a
            // snapshot rather than the live key collection.
            string[] keyArray = new string[document.ListTypesWithIdentificator.Keys.Count];
            document.ListTypesWithIdentificator.Keys.CopyTo(keyArray, 0);
            document.FillingIdentificators(keyArray);
            OpenedOrCreatedProject project = OpenedOrCreatedProject.FromFileName(command.FileName, document);
            // The registration is kept on the project; every ProjectModifiedEvent then marks the
            // main view's project as modified.
            project.ProjectModifiedEventRegistered = DomainEvents.RegisterHandler(delegate(ProjectModifiedEvent _)
            {
                _mainView.Presenter.SetModifiedProject();
            });
            _mainView.Project = project;
            ConfigApplication.Instance.AddRecentFile(_mainView as Form1, command.FileName);
            _mainView.UpdateTitleForm();
            _mainView.Presenter.UpdateTitleDocument(document);
            document.ServiceManager.AddService(new DocumentPasteService(CanSupportVariableValidator.GetVariableValidatorsForDocument(document.DeviceDescription, _mainView.Presenter), VariableToProjectAdapter.GetVariableAdaptersForDocument(_mainView.Presenter), _importComponentToProject));
            return document;
        }
        catch (AggregateException ex)
        {
            // Only AggregateException is handled here; other exception types propagate, with
            // discovery still restarted by finally.
            foreach (Exception item in ex.Flatten().InnerExceptions)
            {
                AnalyticsFacade.Instance.SendExceptionInfo(new Exception(item.GetType()?.ToString() + Environment.NewLine + item.StackTrace));
                // NotSupportedException, SerializationException and ApplicationException are
                // reported with their message only. The five container and parameter exceptions
                // are skipped without a message. Any other exception is reported with its full
                // ToString text.
                if (!(item is NotSupportedException) && !(item is SerializationException) && !(item is ApplicationException))
                {
                    if (item is ContainerDescriptionNotFoundException || item is ParameterNotFoundException || item is ParameterAsInputOrOutputChangedException || item is ParameterTypeOrSizeChangedException || item is ParameterDefaultValueOutOfRangeException)
                    {
                        continue;
                    }
                }
                else
                {
                    command.MessageStreamOut.WriteMessage(string.Format(Resources.String27, command.FileName, item.Message));
                    continue;
                }
                command.MessageStreamOut.WriteMessage(string.Format(Resources.String27, command.FileName, item));
            }
            // A null result tells the caller the project was not opened.
            return null;
        }
        finally
        {
            _mainView.Presenter.BeginDiscoveringDevices(null);
        }
    }
}
