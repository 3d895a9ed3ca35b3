/*
 * Compiler state for simulation builds: it wraps each element build with that element's simulation
 * input and output steps and collects actions posted during the build. HandleStartBuilding clears
 * pending actions. HandleFinishBuilding sends the collected batch to the synchronization context
 * captured at construction, runs it there and then refreshes all diagram views, reporting any
 * exception on the main form.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Nevron.Diagram;
using Owen.Compiling;

namespace ProgramRelayFBD.DomainLayer.Simulation
{
    internal sealed class SimulateCompilerState : ICompilerState, ISynchronizationContext
    {
        private readonly SynchronizationContext _syncContext;

        private List<Action> _postBuildActions;
        private readonly NDrawingDocument _drawingDocument;
        private readonly IFormView _mainForm;

        public SimulateCompilerState(NDrawingDocument drawingDocument, IFormView mainForm)
        {
            _drawingDocument = drawingDocument;
            _mainForm = mainForm;

            // Captured at construction, so the object must be created on the thread whose context
            // should run post-build actions; a null context makes HandleFinishBuilding throw.
            _syncContext = SynchronizationContext.Current;
            _postBuildActions = new List<Action>();
        }

        public void HandleStartBuilding()
        {
            _postBuildActions.Clear();
        }

        public void HandleBuildElement(IBuildingElement builder, Owen.ProgrammableRelay.ProgramCode program, ICompiler compiler)
        {
            builder.SimulationInput(program, compiler, this);
            builder.Build(program, compiler, this);
            builder.SimulationOutput(program, compiler, this);
        }

        public void HandleFinishBuilding()
        {
            // Swapping in a new list hands this batch to the posted delegate, while later Post
            // calls fill the fresh list.
            var postActions = Interlocked.Exchange(ref _postBuildActions, new List<Action>());

            _syncContext.Post(delegate
            {
                try
                {
                    foreach (var postAction in postActions)
                        postAction();

                    _drawingDocument.SmartRefreshAllViews();
                }
                catch (Exception ex)
                {
                    // An exception skips the remaining actions and the refresh, and only the base
                    // exception's text is shown.
                    _mainForm.SetExclamationMessage(ex.GetBaseException().ToString());
                }
            }, null);
        }

        public void Post(Action action)
        {
            // Actions are only queued here; they run after HandleFinishBuilding, not at once.
            _postBuildActions.Add(action);
        }
    }
}
