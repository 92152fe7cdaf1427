/*
 * Drives the documentation room. It builds a DevExpress XtraReport from the project's lamp
 * specification and the documentation manager's report objects, and keeps the report viewer, page
 * navigation, zoom controls, structure tree, selection and property grid in step. CreateReport
 * assembles the title, contents, specification table, lamp data sheets and visualization pages; it
 * runs from the F5 hot key, the toolbar, the first preview load, and structure-list changes once a
 * report exists. Viewer events are subscribed only while the room is active. Page changes select
 * the matching documentation object and selections navigate the viewer, with _needcallback and
 * _dontjumptopage each suppressing one step of that round trip so the two directions do not loop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using DevExpress.Utils;
using DevExpress.Xpf.DocumentViewer;
using DevExpress.XtraReports.UI;
using AlbeDor.Global;
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Drawable.LampData;
using AlbeDor.Model.Entities.Report;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Services.Providers;
using AlbeDor.Model.Services.Updating;
using AlbeDor.Model.Tools;
using AlbeDor.CommonEntities.Enums.LampData;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.PropertyGridItems.Report;
using AlbeDor.ViewModel.Reports;
using AlbeDor.ViewModel.Services;
using AlbeDor.UI.Strings;
using FontStyle = System.Drawing.FontStyle;

namespace AlbeDor.ViewModel.Rooms;

/// <summary>
/// Room view model that turns documentation objects into a printable report and ties viewer pages
/// to selectable report items.
/// </summary>
public class DocumentationRoomVM : RoomVM
{
    private readonly ProjectReportViewModel _projectReportVM;
    private readonly ReportStructureViewModel _reportStructureVM;
    private readonly PropertyGridViewModel _propertyGridVM;
    private readonly DocumentationManager _documentationManager;
    /// <summary>
    /// Report rows for the current generation; rebuilt on every CreateReport and used as the data
    /// source for both the main report and the lamp data sheets.
    /// </summary>
    private List<ReportLamp> _lamps;
    private PageNavigationVM _navigationVM;
    private ZoomComboVM _zoomComboBox;
    /// <summary>
    /// Zoom as an integer percentage (100 means a factor of 1.0), kept so a combo value equal to
    /// the current zoom does not reset the viewer.
    /// </summary>
    private int _currentZoomFactor;
    private XtraReport _report;
    private ReportSettings _reportSettings;
    /// <summary>
    /// Display name of the contents section, or null when the last generated report has no visible
    /// contents; PageNumberChanged uses it to map pages 1 and 2 back to objects.
    /// </summary>
    private string _contentdisplayname;
    /// <summary>
    /// Display name of the title section, or null when the last generated report has no visible
    /// title page.
    /// </summary>
    private string _titledisplayname;
    /// <summary>
    /// Set just before a page-driven selection update, so the selection handler does not navigate
    /// the viewer back; cleared at the end of every ReportStructureVM_ItemSelected call.
    /// </summary>
    private bool _dontjumptopage;

    /// <summary>
    /// Only settingsService and documentationManager are null-checked; the other view models are
    /// used directly and must be non-null. The structure-list and project-changed subscriptions
    /// made here last for the object's lifetime, unlike the viewer events tied to Activate.
    /// </summary>
    public DocumentationRoomVM(Room room,
        BlockLayoutVM[] blocksLayoutVm,
        ProjectReportViewModel projectReportVM,
        ReportStructureViewModel reportStructureVM,
        PropertyGridViewModel propertyGridVM, 
        ISelection selection,
        Func<bool> isSave,
        IProjectManager projectManager,
        ILayerManager layerManager,
        SceneManager sceneManager,
        DocumentationManager documentationManager,
        IRoomManager roomManager,
        ISettingsService settingsService,
        IInteractionService interactionService,
        IScenarioPlayer scenarioPlayer,
        IUpdatingService updatingService) : 
        base(room, blocksLayoutVm, selection, isSave, projectManager, layerManager, sceneManager, roomManager, settingsService, interactionService, scenarioPlayer, updatingService)
    {
        _propertyGridVM = propertyGridVM;
        _projectReportVM = projectReportVM;
        _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
        _documentationManager = documentationManager ?? throw new ArgumentNullException(nameof(documentationManager));
        _reportStructureVM = reportStructureVM;
        _reportStructureVM.ListChanged += ReportStructureVMOnListChanged;
        _projectManager.ProjectChanged += ProjectManager_ProjectChanged;
        _contextMenuTemplate = new RootButtonVM();
        _dontjumptopage = false;
        _needcallback = true;
        // Localized names for known lamp shapes; any shape missing here falls back to its
        // ConvertToString text in CreateReport.
        _shapes = new Dictionary<LampShape, string>
        {
            [LampShape.Line] = Resources.Line,
            [LampShape.Round] = Resources.Round,
            [LampShape.Square] = Resources.Square,
            [LampShape.Dot] = Resources.Dot,
            [LampShape.Tube] = Resources.Tube
        };

        InitMenu();
        InitToolBar();
    }

    /// <summary>
    /// Regenerates only a report that already exists, so edits in the structure tree refresh a
    /// shown report without forcing a first generation. The flag is cleared before regeneration so
    /// PreviewLoaded treats the new document as not yet generated.
    /// </summary>
    private void ReportStructureVMOnListChanged(object sender, EventArgs e)
    {
        if (_projectReportVM.IsReportGenerated)
        {
            _projectReportVM.IsReportGenerated = false;
            _projectReportVM.Report = CreateReport();
        }
    }

    /// <summary>
    /// Closing the project (CurrentProject becomes null) empties the viewer; the clear runs on the
    /// UI thread through the dispatcher because the event may arrive from elsewhere.
    /// </summary>
    private void ProjectManager_ProjectChanged(object sender, EventArgs e)
    {
        if (_projectManager.CurrentProject == null)
            Application.Current.Dispatcher.Invoke(() => _projectReportVM.Clear());
    }

    /// <summary>
    /// F5 regenerates the report; test-engine hot keys are added only in developing mode.
    /// </summary>
    protected override void LoadHotKeys()
    {
        _hotKeyItems.AddRange(_baseHotKeys.Values);
        _hotKeyItems.Add(new HotKeyAccordance("F5", new Command(()=>
        {
            _projectReportVM.Report = CreateReport();
        }), Resources.CreateReport, Visibility.Visible));
        if (Helper.IsDevelopingMode)
        {
            _hotKeyItems.AddRange(_testEngineHotKeys);
        }
    }

    private void InitMenu()
    {
        var globalMenu = ConstructFileMenu(Resources.New, Resources.Menu_Open, Resources.Save, Resources.SaveAs, Resources.Menu_ProjectInfo,
            Resources.Menu_ExportToSfx, Resources.Menu_Configuration, Resources.Close, Resources.Exit);

        var stageMenu =
            GetRoomsMenu(Resources.RoomDocumentation);

        LeftMenu = new List<BaseButtonVM>() { globalMenu };
        LeftMenu.AddRange(stageMenu);

        RightMenu = new List<BaseButtonVM> { _itemTemplatesDict[Resources.View], _helpMenu };
    }

    /// <summary>
    /// Builds the toolbar groups: undo/redo, report create/export/print, page navigation, fit/100%
    /// sizing, and zoom with its percentage combo.
    /// </summary>
    private void InitToolBar()
    {
        new ButtonVM(Resources.ShowThumbnail, ToolbarIcons.None, _ => _projectReportVM.Thumbnail());
        var createBtn = new BarButtonVM(Resources.CreateReport, MainToolbarIcons.DocCreate, new Command(() => _projectReportVM.Report = CreateReport()));
        var exportBtn = new BarButtonVM(Resources.ExportToPDF, MainToolbarIcons.DocExport, new Command(() => _projectReportVM.ExportReport()));
        var printBtn = new BarButtonVM(Resources.PrintReport, MainToolbarIcons.DocPrint, new Command(() => _projectReportVM.Print()));

        var createPdf = new RootButtonVM(string.Empty, new[] {createBtn, exportBtn, printBtn}, false);

        // Next and previous keep PageNumber within 1..PageCount, so nothing happens on the last or
        // first page.
        var nextPage = new BarButtonVM(Resources.NextPage, MainToolbarIcons.NextPage, new Command(() =>
        {
            if (_projectReportVM.PageNumber < _projectReportVM.PageCount)
                _projectReportVM.PageNumber++;
        }));

        var prevPage = new BarButtonVM(Resources.PreviousPage, MainToolbarIcons.PrevPage, new Command(() =>
        {
            if (_projectReportVM.PageNumber > 1)
                _projectReportVM.PageNumber--;
        }));

         // Starts at zero pages until the viewer reports a page count through VMPageCountChanges.
         _navigationVM = new PageNavigationVM()
        {
            TotalPage = 0,
            CurrentPage = 0,
        };
         _navigationVM.CurrentPageChanged += NavigationVMOnCurrentPageChanged;

        var navBtn = new RootButtonVM(string.Empty, new List<BaseButtonVM>() { prevPage, nextPage, _navigationVM }, false);

        var fitPage = new BarButtonVM(Resources.FitPage, MainToolbarIcons.FitPage, new Command(() => _projectReportVM.Scale(true)));
        var fitWidth = new BarButtonVM(Resources.FitWidth, MainToolbarIcons.FitWidth, new Command(() => _projectReportVM.Scale(false)));
        var zoom100 = new BarButtonVM(Resources.Zoom100, MainToolbarIcons.Zoom100, new Command(() => _projectReportVM.ZoomFactor = 1.0));

        var pageSettings = new RootButtonVM(string.Empty, new[] {fitPage, fitWidth, zoom100 }, false);

        // Steps zoom up by 0.25 and snaps down to a multiple of 0.25, e.g. 1.1 becomes 1.35, then
        // about 1.35 - 0.1 = 1.25; since factors above 1.75 are ignored, the largest result is
        // 1.75 + 0.25 = 2.0.
        var zoomIn = new BarButtonVM(Resources.ZoomIn, MainToolbarIcons.ZoomIn, new Command(() =>
        {
            if (_projectReportVM.ZoomFactor > 1.75) return;
            var zoomFactor = _projectReportVM.ZoomFactor + 0.25;
            zoomFactor = zoomFactor - (zoomFactor % 0.25);
            _projectReportVM.ZoomFactor = zoomFactor;
        }));
        // Steps zoom down by 0.25 with the same snapping, e.g. 0.9 becomes 0.65 and then 0.5;
        // factors below 0.75 are ignored, so the smallest result is 0.75 - 0.25 = 0.5.
        var zoomOut = new BarButtonVM(Resources.ZoomOut, MainToolbarIcons.ZoomOut, new Command(() =>
        {
            if (_projectReportVM.ZoomFactor < 0.75) return;
            var zoomFactor = _projectReportVM.ZoomFactor - 0.25;
            zoomFactor = zoomFactor - (zoomFactor % 0.25);
            _projectReportVM.ZoomFactor = zoomFactor;
        }));

        // The combo shows 100 and the stored percentage matches it, so the first ValueChanged of
        // "100" causes no zoom change.
        _zoomComboBox = new ZoomComboVM()
        { Text = "100" }; _currentZoomFactor = 100;
        _zoomComboBox.ValueChanged += ZoomComboBoxOnValueChanged;

        var zoomSettings = new RootButtonVM(string.Empty, new List<BaseButtonVM>() { zoomOut, zoomIn, _zoomComboBox }, false);


        _toolbarTemplate = new RootButtonVM("",
            new RootButtonVM[]
            {
                _toolbarTemplatesDict[ToolbarCmds.UndoRedo],
                createPdf,
                navBtn,
                pageSettings,
                zoomSettings,  
            }, false);

    }


    /// <summary>
    /// Viewer and selection events are wired only while the room is active and removed on
    /// deactivation, so an inactive room does not react to viewer or selection changes.
    /// </summary>
    public override void Activate()
    {
        base.Activate();
        SubscribeEvents();
    }

    public override void Deactivate()
    {
        base.Deactivate();
        UnSubscribeEvents();
        // Clears the property grid so no report item's editor stays shown after leaving the room.
        _propertyGridVM.SetSelection(null, VisualAppearenceTypes.None);
    }

    public override Visibility HardwareSignalVisibility => Visibility.Collapsed;
    /// <summary>
    /// Generates the report the first time the preview loads if none exists yet, on the UI thread.
    /// </summary>
    private void PreviewLoaded(object sender, EventArgs e)
    {
        if (!_projectReportVM.IsReportGenerated)
        {
            Application.Current.Dispatcher.Invoke(() =>_projectReportVM.Report = CreateReport());
        }
    }
        

    private void SubscribeEvents()
    {
        _projectReportVM.PageCountChanged += VMPageCountChanges;
        _projectReportVM.PageNumberChanged += PageNumberChanged;
        _projectReportVM.ZoomChanged += ProjectReportVMOnZoomChanged;
        _projectReportVM.PreviewLoaded += PreviewLoaded;
        _projectReportVM.DocumentGenerated += DocumentGenerated;
        _selection.Changed += SelectionChanged;
    }

    private void UnSubscribeEvents()
    {
        _projectReportVM.PageCountChanged -= VMPageCountChanges;
        _projectReportVM.PageNumberChanged -= PageNumberChanged;
        _projectReportVM.ZoomChanged -= ProjectReportVMOnZoomChanged;
        _projectReportVM.PreviewLoaded -= PreviewLoaded;
        _projectReportVM.DocumentGenerated -= DocumentGenerated;
        _selection.Changed -= SelectionChanged;
    }

    /// <summary>
    /// Mirrors the selection in the structure tree, then shows and navigates to the first selected
    /// report object; a selection with none passes null, which ReportStructureVM_ItemSelected
    /// ignores.
    /// </summary>
    private void SelectionChanged(object sender, EventArgs e)
    {
        _reportStructureVM.SelectTreeViewItems(_selection.Objects);
        ReportStructureVM_ItemSelected(_selection.Objects.OfType<LCBaseReportObject>().FirstOrDefault());
    }

    /// <summary>
    /// The combo text must be an integer percentage, since int.Parse throws on anything else; "150"
    /// gives 1.5. The viewer is updated only when the percentage differs from the stored one.
    /// </summary>
    private void ZoomComboBoxOnValueChanged(string zoom)
    {
        var intzoom = int.Parse(zoom);
        var dblzoom = intzoom / 100.0;
        if (_currentZoomFactor != intzoom)
        {
            _currentZoomFactor = intzoom;
            _projectReportVM.ZoomFactor = dblzoom;
        }

    }

    /// <summary>
    /// The equality check stops a loop, because PageNumberChanged writes the page back into the
    /// navigation control.
    /// </summary>
    private void NavigationVMOnCurrentPageChanged(int page)
    {
        if (_projectReportVM.PageNumber != page)
            _projectReportVM.PageNumber = page;
    }

    /// <summary>
    /// Builds the property-grid view model for the selected report item and moves the viewer to it.
    /// Title and contents jump to fixed pages, and other items navigate by their view model's Name
    /// as a bookmark. Branches are tested in order, so the first matching type wins. A title when
    /// no title page is shown skips the first branch and is left to the later type tests.
    /// </summary>
    private void ReportStructureVM_ItemSelected(LCBaseReportObject selectedItem)
    {
        if (selectedItem == null)
            return;

        IVisualAppearence selectedObject = null;
        var bookmark = "";
        if (selectedItem is LCReportTitle title && !string.IsNullOrEmpty(_titledisplayname))
        {
            var titleVm = new ReportTitleVM(title, _projectManager, mw);
            selectedObject = titleVm;
            // Property edits on the title view model regenerate the report through the same
            // handler as structure-list changes.
            titleVm.Refresh += ReportStructureVMOnListChanged;
            if (!string.IsNullOrEmpty(_titledisplayname) && _dontjumptopage == false)
                _projectReportVM.PageNumber = 1;
        }
        else if (selectedItem is LCReportContents content)
        {
            selectedObject = new BaseReportChildVM<LCReportContents>(content);
            // Contents follow the title page: page 2 when a title page is shown, otherwise page 1.
            if (!string.IsNullOrEmpty(_contentdisplayname) && _dontjumptopage == false)
                _projectReportVM.PageNumber = string.IsNullOrEmpty(_titledisplayname) ? 1 : 2;
        }
        else if (selectedItem is ReportLamp reportLamp)
        {
            var paramVm = new BaseReportChildVM<ReportLamp>(reportLamp);
            bookmark = paramVm.Name;
            selectedObject = paramVm;
        }
        else if (selectedItem is LCReportVisualization visual)
        {
            var paramVm = new ReportVisualizationVM<LCReportVisualization>(visual, _projectManager, mw, _settingsService, _documentationManager);
            bookmark = paramVm.Name;
            selectedObject = paramVm;
        }
        else if (selectedItem is LCReportVisualizationPage3 page3)
        {
            var paramVm = new ReportVisualizationPage3VM<LCReportVisualizationPage3>(page3, _projectManager, mw, _settingsService);
            bookmark = paramVm.Name;
            selectedObject = paramVm;
        }
        else if (selectedItem is LCReportVisualizationPage2 page2)
        {
            var paramVm = new ReportVisualizationPage2VM<LCReportVisualizationPage2>(page2, _projectManager, mw, _settingsService);
            bookmark = paramVm.Name;
            selectedObject = paramVm;
        }
        else if (selectedItem is LCReportVisualizationPage1 page1)
        {
            var paramVm = new ReportVisualizationPage1VM<LCReportVisualizationPage1>(page1, _projectManager, mw, _settingsService);
            bookmark = paramVm.Name;
            selectedObject = paramVm;
        }
        else if (selectedItem is LCBaseReportChild param)
        {
            var paramVm = new BaseReportChildVM<LCBaseReportChild>(param);
            bookmark = paramVm.Name;
            selectedObject = paramVm;
        }

        // The property grid is reset only when it is not already showing this exact view model.
        if (selectedObject != null)
        {
            if (_propertyGridVM.GetObjectVM() != selectedObject)
            {
                _propertyGridVM.SetSelection(selectedObject, VisualAppearenceTypes.Standart);
            }
        }
        // Suppresses the next PageNumberChanged callback, which the navigation itself raises, so
        // it does not reselect an object and override this selection.
        if (!_dontjumptopage && !string.IsNullOrEmpty(bookmark))
        {
            _needcallback = false;
            _projectReportVM.Navigate(bookmark);
        }
        // The suppression lasts for one selection only.
        _dontjumptopage = false;
    }

    /// <summary>
    /// Rebuilds the whole report from scratch: the lamp rows, then title, contents, specification,
    /// data sheets and visualization pages, each added only when its documentation object exists
    /// and is visible. Fields recording the previous report's sections are reset first so page
    /// mapping reflects only this report.
    /// </summary>
    private XtraReport CreateReport()
    {
        _contentdisplayname = null;
        _titledisplayname = null;
        _subreportPass = null;
        _subreportVis = null;
        _lamppassport = null;
        _lamps = new List<ReportLamp>();
        // Page changes raised while the new document is loading must not select objects;
        // VMPageCountChanges subscribes the handler again once the page count is known.
        _projectReportVM.PageNumberChanged -= PageNumberChanged;
        var projectSpecification = mv.GetProjectSpecification(true);
        var willsave = _projectManager.IsProjectWasSaved();
        // The specification pairs each lamp with its quantity; lamps without a vendor lamp name
        // are left out of every report section.
        foreach (var pair in projectSpecification)
        {
            var (lamp, quantity) = (pair.Key, pair.Value);
            var lampdescr = lamp.LampDescriptor;
            if (!string.IsNullOrEmpty(lampdescr.Vendor.LampName))
            {
                var reportLamp = new ReportLamp();
                reportLamp.Quantity = quantity.ToString();
                reportLamp.Manufacturer = lampdescr.Vendor.ProducerCode;

                reportLamp.Name = string.IsNullOrEmpty(lampdescr.Vendor.LampName) ? "" : lampdescr.Vendor.LampName;
                reportLamp.Series = string.IsNullOrEmpty(lampdescr.Vendor.Series) ? "" : lampdescr.Vendor.Series;
                reportLamp.Watt = lampdescr.Electric.Watt.ToString(CultureInfo.CurrentCulture);
                reportLamp.LightType = lampdescr.LampApplication.LampKinds.ConvertToString();
                reportLamp.LightFlux = lampdescr.Optical.LightFlux.ToString(CultureInfo.CurrentCulture);
                reportLamp.VoltageType = lampdescr.Electric.VoltageType.ConvertToString();
                reportLamp.Height = lampdescr.PhysicalParams.Height;
                reportLamp.Width = lampdescr.PhysicalParams.Width;
                reportLamp.Weight = lampdescr.PhysicalParams.Weight;
                reportLamp.LampShape = _shapes.TryGetValue(lampdescr.PhysicalParams.LampShape, out var s) ? s : lampdescr.PhysicalParams.LampShape.ConvertToString();
                reportLamp.Length = lampdescr.PhysicalParams.Length;
                reportLamp.IesImagePath = PhotometrySaver.SaveIesImage(lamp.Luminary, willsave, 400);
                // Uses the lamp's first image file, or an empty path when the lamp has no images.
                reportLamp.LampImage = lamp.LampImages.Count == 0 ? "" : Path.Combine(lamp.LampDataFolderPath, lamp.LampImages[0]);

                reportLamp.LampShape = _shapes.TryGetValue(lampdescr.PhysicalParams.LampShape, out var s1) ? s1 : lampdescr.PhysicalParams.LampShape.ConvertToString();
                _lamps.Add(reportLamp);
            }
        }

        // Without a title object the bare LampReport is returned, without sections and without a
        // data source.
        var report = new LampReport();
        var reportHeader = report.Bands[BandKind.ReportHeader] as ReportHeaderBand;
        var title = _documentationManager.GetPrimitives<LCReportTitle>().FirstOrDefault();
        if (title == null)
            return report;
        if (title.Visible)
        {
            _titledisplayname = title.DisplayName;
            var titlereport = new LampTitle();
            var projectInfos = new List<ProjectInfo>() { _projectManager.CurrentProject.ProjectInfo };
            titlereport.DataSource = projectInfos;
            var subtitle = new XRSubreport() { ReportSource = titlereport };
            reportHeader.Controls.Add(subtitle);
            // Counts each front page added (title here, contents below) on the report's
            // shownumpagefrom.
            report.shownumpagefrom++;
        }

        // The table of contents is the header control named xrTableOfContents1; it is hidden
        // unless a visible contents object exists.
        var table = (reportHeader?.Controls["xrTableOfContents1"]) as XRTableOfContents;
        var content = _documentationManager.GetPrimitives<LCReportContents>().FirstOrDefault();
        table.Visible = content != null && content.Visible;
        if (content != null && content.Visible)
        {
            _contentdisplayname = content.DisplayName;
            table.LevelTitle.Text = content.DisplayName;
            report.shownumpagefrom++;
        }

        // The specification table lives in the detail and group header bands and is shown only for
        // a visible specification object; when none exists its header text and bookmark become
        // null.
        var detail = report.Bands[BandKind.Detail] as DetailBand;
        var groupdata = (XRControl)report.Bands[BandKind.GroupHeader];
        var spec = _documentationManager.GetPrimitives<LCReportSpecification>().FirstOrDefault();
        detail.Visible = spec != null && spec.Visible;
        groupdata.Visible = spec != null && spec.Visible;
        groupdata.Controls["xrHeaderVedomost"].Bookmark = spec?.DisplayName;
        groupdata.Controls["xrHeaderVedomost"].Text = spec?.DisplayName;

        var reportfooter = (ReportFooterBand)report.Bands[BandKind.ReportFooter];
        var passports = _documentationManager.GetPrimitives<LCReportDataSheets>().FirstOrDefault();
        if (passports != null)
        {
            if (passports.Visible)
            {
                var subreportPass = reportfooter.Controls["subreportpass"];

                // Lamp data sheets are a subreport over the same lamp rows, one detail band per
                // lamp.
                _lamppassport = new LampPassport() { DataSource = _lamps };
                var bookmark = (((DetailBand)_lamppassport.Bands[BandKind.Detail])?.Controls["LabelSeries"] as XRLabel);
                var bm = new XRBinding("Bookmark", null, "Name");
                bookmark?.DataBindings.Add(bm);
                var bm2 = new XRBinding("Tag", null, "Id");
                bookmark?.DataBindings.Add(bm2);

                var header = (GroupHeaderBand)_lamppassport.Bands[BandKind.GroupHeader];
                header.Controls["xrHeaderPassport"].Bookmark = passports.DisplayName;
                header.Controls["xrHeaderPassport"].Text = passports.DisplayName;

                bookmark.BookmarkParent = header.Controls["xrHeaderPassport"];


                _subreportPass = new XRSubreport() { ReportSource = _lamppassport, CanShrink = true, LocationF = new PointF(0, 0), };
                // After the data sheets print, the visualization subreport is moved below them,
                // since the sheets' printed height is known only then.
                _subreportPass.AfterPrint += SubreportPassOnAfterPrint;
                if ((_lamppassport.FindControl("xrPBright", false) is XRPictureBox pbright))
                {
                    var bgbind = new XRBinding("ImageUrl", null, "IesImagePath");
                    pbright.DataBindings.Add(bgbind);
                    pbright.Sizing = DevExpress.XtraPrinting.ImageSizeMode.Squeeze;
                }
                if ((_lamppassport.FindControl("xrImage",false) is XRPictureBox ximage))
                {
                    var bgbind = new XRBinding("ImageUrl", null, "LampImage");
                    ximage.DataBindings.Add(bgbind);
                    ximage.Sizing = DevExpress.XtraPrinting.ImageSizeMode.Squeeze;
                }
                if (reportfooter != null) reportfooter.Controls.Add(_subreportPass);
                // Fresh Ids and the data-sheet parent are assigned on every generation.
                _lamps.ForEach(x =>
                {
                    x.Id = _documentationManager.GetNewCurrentId();
                    x.Parent = passports;
                });
                // Replaces the previous generation's lamp objects, so regenerating does not pile
                // up duplicate lamps under the data sheets.
                _documentationManager.RemoveObjects(passports.Lamps.ToArray());
                passports.Lamps.AddRange(_lamps);
                _documentationManager.AddObjects(_lamps.ToArray());
            }
        }

        var visual = _documentationManager.GetPrimitives<LCReportVisualization>().FirstOrDefault();
        if (visual != null && visual.Visible)
        {
            var pages = visual.Pages;
            if (pages.Count > 0)
            {
                // Visualization pages are built in code as a separate report measured in WPF
                // pixels; it has no data source, so printing on an empty data source is enabled
                // for its detail band to appear.
                var reportvis = new XtraReport();
                reportvis.ReportUnit = ReportUnit.WpfPixels;
                reportvis.ReportPrintOptions.PrintOnEmptyDataSource = true;

                var visdetail = new DetailBand();
                // The page break before the group header starts the visualization section on a new
                // page.
                var groupheadervis = new GroupHeaderBand { HeightF = 57f, PageBreak = PageBreak.BeforeBand };
                reportvis.Bands.Add(new TopMarginBand());
                reportvis.Bands.Add(groupheadervis);
                reportvis.Bands.Add(visdetail);
                reportvis.Bands.Add(new BottomMarginBand());

                var visheader = new XRLabel { Font = new Font("Segoe UI", 15.75f, FontStyle.Regular), Bookmark = visual.DisplayName, Text = visual.DisplayName, Tag = visual.Id, WidthF = 700 };
                groupheadervis.Controls.Add(visheader);

                var xrtopline = new XRLine() { ForeColor = Color.DarkGray, LineWidth = 1, WidthF = 750, LocationFloat = new DevExpress.Utils.PointFloat(0, 20) };
                groupheadervis.Controls.Add(xrtopline);

                // y is the top offset of the current visualization page within the single detail
                // band.
                var y = 0f;
                foreach (var page in pages)
                {
                    // Each page title becomes a bookmark nested under the section heading, with
                    // the page's Id in Tag.
                    var pagetitle = new XRLabel { Font = new Font("Segoe UI", 12f, FontStyle.Regular), Text = page.DisplayName, BookmarkParent = visheader, Bookmark = page.DisplayName, Tag = page.Id, WidthF = 700, TopF = y + 10 };
                    visdetail.Controls.Add(pagetitle);
                    // Layouts by page type within a 750-wide area: one 750-high picture at y+60
                    // with its caption at y+830, two 350-high pictures at y+60 and y+500, or three
                    // 250-high pictures at y+50, y+370 and y+690, each caption placed below its
                    // picture.
                    if (page.PageType == LCReportVisualizationPage.PageTypes.Visualization1)
                    {
                        var page1 = page as LCReportVisualizationPage1;
                        var pagepict1 = new XRPictureBox { WidthF = 750, HeightF = 750, TopF = y + 60, ImageUrl = page1.ImageFile1FullPath, ImageAlignment = DevExpress.XtraPrinting.ImageAlignment.MiddleCenter, Sizing = DevExpress.XtraPrinting.ImageSizeMode.Squeeze };
                        visdetail.Controls.Add(pagepict1);
                        var pagetext1 = new XRLabel { Font = new Font("Segoe UI", 12f, FontStyle.Regular), Text = page1.ImageTitle1, WidthF = 750, TopF = y + 830, Multiline = true, HeightF = 50, TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter };
                        visdetail.Controls.Add(pagetext1);
                    }
                    else if (page.PageType == LCReportVisualizationPage.PageTypes.Visualization2)
                    {
                        var page2 = page as LCReportVisualizationPage2;
                        var pagepict1 = new XRPictureBox { WidthF = 750, HeightF = 350, TopF = y + 60, ImageUrl = page2.ImageFile1FullPath, ImageAlignment = DevExpress.XtraPrinting.ImageAlignment.MiddleCenter, Sizing = DevExpress.XtraPrinting.ImageSizeMode.Squeeze };
                        visdetail.Controls.Add(pagepict1);
                        var pagetext1 = new XRLabel { Font = new Font("Segoe UI", 12f, FontStyle.Regular), Text = page2.ImageTitle1, WidthF = 750, TopF = y + 430, Multiline = true, HeightF = 50, TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter };
                        visdetail.Controls.Add(pagetext1);
                        var pagepict2 = new XRPictureBox { WidthF = 750, HeightF = 350, TopF = y + 500, ImageUrl = page2.ImageFile2FullPath, ImageAlignment = DevExpress.XtraPrinting.ImageAlignment.MiddleCenter, Sizing = DevExpress.XtraPrinting.ImageSizeMode.Squeeze };
                        visdetail.Controls.Add(pagepict2);
                        var pagetext2 = new XRLabel { Font = new Font("Segoe UI", 12f, FontStyle.Regular), Text = page2.ImageTitle2, WidthF = 750, TopF = y + 880, Multiline = true, HeightF = 50, TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter };
                        visdetail.Controls.Add(pagetext2);
                    }
                    else if (page.PageType == LCReportVisualizationPage.PageTypes.Visualization3)
                    {
                        var page3 = page as LCReportVisualizationPage3;
                        var pagepict1 = new XRPictureBox { WidthF = 750, HeightF = 250, TopF = y + 50, ImageUrl = page3.ImageFile1FullPath, ImageAlignment = DevExpress.XtraPrinting.ImageAlignment.MiddleCenter, Sizing = DevExpress.XtraPrinting.ImageSizeMode.Squeeze };
                        visdetail.Controls.Add(pagepict1);
                        var pagetext1 = new XRLabel { Font = new Font("Segoe UI", 12f, FontStyle.Regular), Text = page3.ImageTitle1, WidthF = 750, TopF = y + 310, Multiline = true, HeightF = 50, TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter };
                        visdetail.Controls.Add(pagetext1);
                        var pagepict2 = new XRPictureBox { WidthF = 750, HeightF = 250, TopF = y + 370, ImageUrl = page3.ImageFile2FullPath, ImageAlignment = DevExpress.XtraPrinting.ImageAlignment.MiddleCenter, Sizing = DevExpress.XtraPrinting.ImageSizeMode.Squeeze };
                        visdetail.Controls.Add(pagepict2);
                        var pagetext2 = new XRLabel { Font = new Font("Segoe UI", 12f, FontStyle.Regular), Text = page3.ImageTitle2, WidthF = 750, TopF = y + 630, Multiline = true, HeightF = 50, TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter };
                        visdetail.Controls.Add(pagetext2);
                        var pagepict3 = new XRPictureBox { WidthF = 750, HeightF = 250, TopF = y + 690, ImageUrl = page3.ImageFile3FullPath, ImageAlignment = DevExpress.XtraPrinting.ImageAlignment.MiddleCenter, Sizing = DevExpress.XtraPrinting.ImageSizeMode.Squeeze };
                        visdetail.Controls.Add(pagepict3);
                        var pagetext3 = new XRLabel { Font = new Font("Segoe UI", 12f, FontStyle.Regular), Text = page3.ImageTitle3, WidthF = 750, TopF = y +950, Multiline = true, HeightF = 50, TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter };
                        visdetail.Controls.Add(pagetext3);
                    }
                    // The first page advances by 1043 and every later page by 1100, so three pages
                    // start at 0, 1043 and 2143.
                    if (Math.Abs(y) < 0.01)
                    {
                        y += 1043f;
                    }
                    else
                    {
                        y += 1100f;
                    }
                }
                _subreportVis = new XRSubreport() { ReportSource = reportvis, CanShrink = true,  };
                // Placed at the top of the footer when there are no data sheets; otherwise the
                // AfterPrint handler on the data-sheet subreport sets its final position.
                if (_subreportPass == null)
                    _subreportVis.TopF = 0;
                else
                {
                    _subreportVis.TopF = 100;
                }
                if (reportfooter != null) reportfooter.Controls.Add(_subreportVis);
            }



        }

        // Lamp rows also feed the main report's detail band, which repeats once per lamp to form
        // the specification table.
        report.DataSource = _lamps;
        return report;

    }

    /// <summary>
    /// Puts the visualization subreport directly under the printed data sheets, using the sender's
    /// height after printing.
    /// </summary>
    private void SubreportPassOnAfterPrint(object sender, EventArgs e)
    {
        if (_subreportVis != null)
            _subreportVis.LocationF = new PointF(0, ((XRSubreport)sender).HeightF);
    }

    private void DocumentGenerated(object sender, EventArgs eventArgs)
    {
    }

    /// <summary>
    /// A known page count means the new document has loaded, so page-change handling is reconnected
    /// here. With nothing selected, page 1 is processed as if shown, which selects the title or
    /// contents object.
    /// </summary>
    private void VMPageCountChanges(object sender, int pagecount)
    {
        _navigationVM.TotalPage = pagecount;
        _projectReportVM.PageNumberChanged += PageNumberChanged;
        if (_selection.Objects.Count == 0)
        {
            _dontjumptopage = false;
            PageNumberChanged(null, 1);
        }
    }

    /// <summary>
    /// Stores the viewer's zoom so the combo's resulting ValueChanged matches _currentZoomFactor
    /// and does not set the zoom again.
    /// </summary>
    private void ProjectReportVMOnZoomChanged(object sender, int zoom)
    {
        _zoomComboBox.Text = zoom.ToString();
        _currentZoomFactor = zoom;
    }

    /// <summary>
    /// Cleared before a selection-driven navigation so the page change it causes is skipped once;
    /// the skipped call sets it back to true.
    /// </summary>
    private bool _needcallback;

    /// <summary>
    /// Maps a shown page back to a documentation object and selects it. Page 1 is the title when
    /// shown, otherwise the contents; page 2 is the contents only when both are shown. Other pages
    /// use the viewer's bookmark for that page, e.g. with title and contents shown page 2 yields
    /// the contents name and page 3 a bookmark lookup.
    /// </summary>
    private void PageNumberChanged(object sender, int page)
    {
        _navigationVM.CurrentPage = page;
        if (_needcallback == false)
        {
            _needcallback = true;
            return;
        }
        string displayname = null;

        if (page == 1)
        {
            if (!string.IsNullOrEmpty(_titledisplayname))
                displayname = _titledisplayname;
            else if (!string.IsNullOrEmpty(_contentdisplayname))
                displayname = _contentdisplayname;
        }
        else if (page == 2)
        {
            if (!string.IsNullOrEmpty(_titledisplayname) && !string.IsNullOrEmpty(_contentdisplayname))
                displayname = _contentdisplayname;
        }

        if (displayname == null)
            displayname = _projectReportVM.GetBookmarkByPageNum(page);
        // Matches by display name, so the first object sharing that name is selected; no match
        // leaves the selection as it is.
        var objectByPageNum = _documentationManager.GetPrimitives<LCObject>(a => a.DisplayName == displayname).FirstOrDefault();
        if (objectByPageNum == null)
            return;

        // An already selected object is not selected again, which avoids a needless selection
        // update.
        if (_selection.Objects.Contains(objectByPageNum))
            return;

        // The selection handler then updates the grid without navigating back to this object.
        _dontjumptopage = true;
        _selection.Update(new[] { objectByPageNum });

    }

    /// <summary>
    /// Data-sheet and visualization subreports of the last generated report; null when that section
    /// was not added.
    /// </summary>
    private XRSubreport _subreportPass;
    private XRSubreport _subreportVis;
    private readonly Dictionary<LampShape, string> _shapes;
    private LampPassport _lamppassport;
}
