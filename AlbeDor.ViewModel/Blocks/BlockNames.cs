/*
 * Lists the named view blocks: the start page, several entity trees, editors, previews, report
 * views and the schedule. StartPage is the zero value.
 */
namespace AlbeDor.ViewModel.Blocks;
public enum BlockNames
{
    StartPage,
    Tree,
    LampsTree,
    DevicesTree,
    ScenarioTree,
    RasterTree,
    Graphic,
    PropertyGrid,
    Rules,
    ScenarioEditor,
    EffectPreview,
    RasterEditor,
    SceneExplorer,
    Layers,
    TestVoxels,
    PivotPointEditor,
    Engineering,
    ProjectReport,
    ReportStructure,
    UniversesTree,
    AddressLampsTree,
    Schedule,
}
