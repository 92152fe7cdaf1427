namespace AlbeDor.Global.Enums
{
    /// <summary>
    /// The dockable blocks of the main windows. Each view returns its value as BlockName; the
    /// window view models look the views up by the same value under the block's short name, so
    /// the second name of a pair is an alias of the first (GraphicView and Graphic are one block).
    /// </summary>
    public enum BlocksEnum
    {
        StartPage,
        SceneTree,
        LampsTreeView,
        DevicesView,
        RasterTree,
        ScenarioTree,
        GraphicView,
        PropertyGridView,
        ScenarioEdit,
        CadVideoPlayer,
        RasterEditor,
        LayersView,
        PivotPointsEditorView,
        EngineeringView,
        ProjectReport,
        ReportStructure,
        UniverseTree,
        AddressLampsTreeView,
        AddressMapView,
        AddressingCreationView,
        ScheduleGroup,

        LampsTree = LampsTreeView,
        DevicesTree = DevicesView,
        RastersTree = RasterTree,
        Graphic = GraphicView,
        PropertyGrid = PropertyGridView,
        ScenarioEditor = ScenarioEdit,
        EffectPreview = CadVideoPlayer,
        Layers = LayersView,
        PivotPointEditor = PivotPointsEditorView,
        Engineering = EngineeringView,
        UniversesTree = UniverseTree,
        AddressLampsTree = AddressLampsTreeView,
        Schedule = ScheduleGroup,
    }
}
