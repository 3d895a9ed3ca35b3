/*
 * Builds the variable table pages used when choosing variables for the watch list. The input and
 * output pages come first, followed by the standard page collection from the base factory called
 * with a true flag. The pages are produced lazily, so the page factory is created only once
 * enumeration starts.
 */
using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD
  .InfrastructureLayer.SchemeEditor;

internal sealed class TablePagesFactoryFromWatchList:BaseTablePagesFactory
{
    public TablePagesFactoryFromWatchList(FormPresenter mainPresenter, 
      IProjectSettingsModelRepository projectSettingsModelRepo) :
        base(mainPresenter, projectSettingsModelRepo)
    {
    }

    public override IEnumerable<IVariablesTablePage> 
      Create(DrawingDocument drawing)
    {
        IVariablePageFactory pagesFactory;
        pagesFactory = MainPresenter.CreateVariablePageFactory(drawing);

        yield return pagesFactory.CreateInputVariablesPage();
        yield return pagesFactory.CreateOutputVariablesPage();

        foreach (IVariablesTablePage page in 
          GetStandartPageCollection(pagesFactory, drawing, true))
            yield return page;
    }
}
