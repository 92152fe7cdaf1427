/*
 * Keeps the saved pane settings for every layout type and writes them to, or reads them from, an
 * XML document. The constructor builds one LayoutSettings per layout kind, with ViewportSettings
 * under keys 0 to N-1, then fills in per-pane defaults. Saving first raises each layout's and each
 * pane's update event so live layouts can copy their state in, then writes a Root element holding
 * one Layout element per layout. Loading matches Layout elements back by layout type and panes by
 * id, then raises the loaded events so subscribed layouts reselect and redraw.
 */
using AlbeDor.CommonEntities.Settings;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.UI.Strings;
using System.Xml;
using AlbeDor.CommonEntities.Enums;

namespace AlbeDor.Engine3D.CameraManagement.Settings
{
    /// <summary>
    /// Þòâåòñòâåííûé çà ñîõðàíåíèÿ õàðàêòåðèñòèê ïî ðàñêëàäêàì
    /// </summary>
    public class ViewportLayoutSettingsManager : BaseSetting
    {
        /// <summary>
        /// Element names of the XML tree. Root holds Layout elements; each Layout holds one
        /// LayoutType, one MaximizedViewPortId and one ViewPort per pane. Each ViewPort holds a
        /// ViewPortId plus one element per pane parameter.
        /// </summary>
        private const string XmlNameLayout = "Layout";
        private const string XmlNameLayoutType = "LayoutType";
        private const string XmlNameViewPort = "ViewPort";
        private const string XmlNameViewPortId = "ViewPortId";
        private const string XmlNameMaximizedViewPortId = "MaximizedViewPortId";

        public ViewportLayoutSettingsManager() : base()
        {
            // InitLayouts must run before ToDefault, because ToDefault looks layouts up in
            // Layouts. No layout has been given these settings yet, so the events ToDefault raises
            // here reach no BaseLayout handler.
            Location = SettingsLocation.Application;
            Layouts = InitLayouts();
            ToDefault();
            SubscriptionChanges();
        }

        /// <summary>
        /// Only pane parameters count as changes; a different MaximizedViewPortId on its own does
        /// not mark the settings changed.
        /// </summary>
        public override bool IsChanged =>
            Layouts.Any(x => x.ViewPortSettings.Any(y => y.Value.IsChanged));

        public List<LayoutSettings> Layouts { get; }

        /// <summary>
        /// Key order matches the layout classes, which read ViewPortSettings[0] upward and use the
        /// key as the pane id. Every pane keeps ViewportSettings' own defaults until ToDefault
        /// runs.
        /// </summary>
        public List<LayoutSettings> InitLayouts()
        {
            List<LayoutSettings> layouts = new();

            //1 òî÷êà çðåíèÿ
            var layoutOnePerspective = new LayoutSettings(ViewportsLayoutType.OnePane);
            var viewportOneOrigin = new ViewportSettings();
            layoutOnePerspective.ViewPortSettings.Add(0, viewportOneOrigin);
            layouts.Add(layoutOnePerspective);

            //2 òî÷êè çðåíèÿ í/ñ
            var layoutHorizontal = new LayoutSettings(ViewportsLayoutType.TwoPanesHorizontal);
            var viewportHorizontalOne = new ViewportSettings();
            layoutHorizontal.ViewPortSettings.Add(0, viewportHorizontalOne);
            var viewportHorizontalSecond = new ViewportSettings();
            layoutHorizontal.ViewPortSettings.Add(1, viewportHorizontalSecond);
            layouts.Add(layoutHorizontal);

            //2 òî÷êè çðåíèÿ â/í
            var layoutVertical = new LayoutSettings(ViewportsLayoutType.TwoPanesVertical);
            var viewportVerticalOne = new ViewportSettings();
            layoutVertical.ViewPortSettings.Add(0, viewportVerticalOne);
            var viewportVerticalSecond = new ViewportSettings();
            layoutVertical.ViewPortSettings.Add(1, viewportVerticalSecond);
            layouts.Add(layoutVertical);

            //4 òî÷êè çðåíèÿ
            var layoutFour = new LayoutSettings(ViewportsLayoutType.FourPanes);
            var viewportFourOne = new ViewportSettings();
            layoutFour.ViewPortSettings.Add(0, viewportFourOne);
            var viewportFourSecond = new ViewportSettings();
            layoutFour.ViewPortSettings.Add(1, viewportFourSecond);
            var viewportFourThird = new ViewportSettings();
            layoutFour.ViewPortSettings.Add(2, viewportFourThird);
            var viewportFourFour = new ViewportSettings();
            layoutFour.ViewPortSettings.Add(3, viewportFourFour);
            layouts.Add(layoutFour);

            return layouts;
        }

        public override void ToDefault()
        {
            // Each block is guarded by a null check, so a layout type missing from Layouts is
            // skipped instead of failing.
            var layout = Layouts.FirstOrDefault(x => x.ViewportLayoutType == ViewportsLayoutType.OnePane);
            if (layout != null)
            {
                // -1 restores the unmaximized state. Each pane's SettingsLoaded is raised after
                // its values are set, and the layout's is raised last, so a listening layout
                // reselects its active pane only after all panes are updated.
                layout.MaximizedViewPortId = -1;
                var viewport = layout.ViewPortSettings[0];
                viewport.ViewType.Value = CameraViewType.Free;
                viewport.FillMode.Value = FillMode.Textured;
                viewport.CameraType.Value = CameraTypes.Camera3DCrystalBall;
                // CameraSettings supplies the 3D start position and target used here and for the
                // fourth pane of the four-pane layout.
                viewport.CameraFrom.Value = CameraSettings.DefaultFrom3D;
                viewport.CameraTo.Value = CameraSettings.DefaultTo3D;
                viewport.RaiseSettingsLoaded();
                layout.RaiseSettingsLoaded();
            }

            layout = Layouts.FirstOrDefault(x => x.ViewportLayoutType == ViewportsLayoutType.TwoPanesHorizontal);
            if (layout != null)
            {
                layout.MaximizedViewPortId = -1;
                var viewport = layout.ViewPortSettings[0];
                // The two horizontal panes get opposite 2D views, top and bottom, each with the
                // matching CameraSettings positions.
                viewport.ViewType.Value = CameraViewType.Top;
                viewport.FillMode.Value = FillMode.HiddenLine;
                viewport.CameraType.Value = CameraTypes.Camera2D;
                viewport.CameraFrom.Value = CameraSettings.DefaultFrom2DTop;
                viewport.CameraTo.Value = CameraSettings.DefaultTo2DTop;
                viewport.RaiseSettingsLoaded();
                var viewportSecond = layout.ViewPortSettings[1];
                viewportSecond.ViewType.Value = CameraViewType.Bottom;
                viewportSecond.FillMode.Value = FillMode.HiddenLine;
                viewportSecond.CameraType.Value = CameraTypes.Camera2D;
                viewportSecond.CameraFrom.Value = CameraSettings.DefaultFrom2DBottom;
                viewportSecond.CameraTo.Value = CameraSettings.DefaultTo2DBottom;
                viewportSecond.RaiseSettingsLoaded();
                layout.RaiseSettingsLoaded();
            }

            layout = Layouts.FirstOrDefault(x => x.ViewportLayoutType == ViewportsLayoutType.TwoPanesVertical);
            if (layout != null)
            {
                layout.MaximizedViewPortId = -1;
                var viewport = layout.ViewPortSettings[0];
                // The vertical layout pairs left and right 2D views.
                viewport.ViewType.Value = CameraViewType.Left;
                viewport.FillMode.Value = FillMode.HiddenLine;
                viewport.CameraType.Value = CameraTypes.Camera2D;
                viewport.CameraFrom.Value = CameraSettings.DefaultFrom2DLeft;
                viewport.CameraTo.Value = CameraSettings.DefaultTo2DLeft;
                viewport.RaiseSettingsLoaded();
                var viewportSecond = layout.ViewPortSettings[1];
                viewportSecond.ViewType.Value = CameraViewType.Right;
                viewportSecond.FillMode.Value = FillMode.HiddenLine;
                viewportSecond.CameraType.Value = CameraTypes.Camera2D;
                viewportSecond.CameraFrom.Value = CameraSettings.DefaultFrom2DRight;
                viewportSecond.CameraTo.Value = CameraSettings.DefaultTo2DRight;
                viewportSecond.RaiseSettingsLoaded();
                layout.RaiseSettingsLoaded();
            }

            layout = Layouts.FirstOrDefault(x => x.ViewportLayoutType == ViewportsLayoutType.FourPanes);
            if (layout != null)
            {
                layout.MaximizedViewPortId = -1;
                // Key 0 gets a front view, 1 left, 2 top and 3 a free 3D view. These match
                // FourPanesLayout.RestoreDefaultSettings for view and fill, and add a camera type
                // and positions.
                var viewport = layout.ViewPortSettings[0];
                viewport.ViewType.Value = CameraViewType.Front;
                viewport.FillMode.Value = FillMode.HiddenLine;
                viewport.CameraType.Value = CameraTypes.Camera2D;
                viewport.CameraFrom.Value = CameraSettings.DefaultFrom2DFront;
                viewport.CameraTo.Value = CameraSettings.DefaultTo2DFront;
                viewport.RaiseSettingsLoaded();

                var viewportSecond = layout.ViewPortSettings[1];
                viewportSecond.ViewType.Value = CameraViewType.Left;
                viewportSecond.FillMode.Value = FillMode.HiddenLine;
                viewportSecond.CameraType.Value = CameraTypes.Camera2D;
                viewportSecond.CameraFrom.Value = CameraSettings.DefaultFrom2DLeft;
                viewportSecond.CameraTo.Value = CameraSettings.DefaultTo2DLeft;
                viewportSecond.RaiseSettingsLoaded();

                var viewportThird = layout.ViewPortSettings[2];
                viewportThird.ViewType.Value = CameraViewType.Top;
                viewportThird.FillMode.Value = FillMode.HiddenLine;
                viewportThird.CameraType.Value = CameraTypes.Camera2D;
                viewportThird.CameraFrom.Value = CameraSettings.DefaultFrom2DTop;
                viewportThird.CameraTo.Value = CameraSettings.DefaultTo2DTop;
                viewportThird.RaiseSettingsLoaded();

                var viewportFour = layout.ViewPortSettings[3];
                viewportFour.ViewType.Value = CameraViewType.Free;
                viewportFour.FillMode.Value = FillMode.Textured;
                viewportFour.CameraType.Value = CameraTypes.Camera3DCrystalBall;
                viewportFour.CameraFrom.Value = CameraSettings.DefaultFrom3D;
                viewportFour.CameraTo.Value = CameraSettings.DefaultTo3D;
                viewportFour.RaiseSettingsLoaded();
                layout.RaiseSettingsLoaded();
            }
        }

        /// <summary>
        /// Builds a fresh document on each call and reads current values only after the update
        /// events have let live layouts write theirs in.
        /// </summary>
        protected override XmlDocument GetXmlDocument()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement rootNode = doc.CreateElement("Root");
            doc.AppendChild(rootNode);
            foreach (var layout in Layouts)
            {
                // Raised before MaximizedViewPortId is read, so a subscribed BaseLayout can first
                // store its current maximized pane id, or -1, into the settings.
                layout.RaiseUpdateLayoutSettings();

                XmlElement xmlLayout = doc.CreateElement(XmlNameLayout);

                // The layout type is written through an EnumParam so it uses the same attribute
                // format that Load reads with ReadAttributes.
                var layoutParam = new EnumParam(XmlNameLayoutType, XmlNameLayout, typeof(ViewportsLayoutType));
                layoutParam.Value = layout.ViewportLayoutType;
                XmlElement xmlLayoutType = doc.CreateElement(XmlNameLayoutType);
                layoutParam.WriteAttributes(xmlLayoutType);
                xmlLayout.AppendChild(xmlLayoutType);

                IntParam paramMaximized = new IntParam(XmlNameMaximizedViewPortId, XmlNameMaximizedViewPortId, ControlParamEnum.None);
                // The minimum of -1 keeps the marker for no maximized pane inside the parameter's
                // allowed range.
                paramMaximized.Minimum = -1;
                paramMaximized.Value = layout.MaximizedViewPortId;

                XmlElement xmlViewPortMaximized = doc.CreateElement(XmlNameMaximizedViewPortId);
                paramMaximized.WriteAttributes(xmlViewPortMaximized);
                xmlLayout.AppendChild(xmlViewPortMaximized);

                // Dictionary order sets the order of the ViewPort elements. Load does not rely on
                // that order, because it matches panes by their ViewPortId.
                foreach (var viewPortPair in layout.ViewPortSettings)
                {
                    XmlElement xmlViewPortRoot = doc.CreateElement(XmlNameViewPort);

                    IntParam param = new IntParam(XmlNameViewPortId, XmlNameViewPortId, ControlParamEnum.None);
                    param.Minimum = 0;
                    param.Value = viewPortPair.Key;

                    XmlElement xmlViewPort = doc.CreateElement(XmlNameViewPortId);
                    param.WriteAttributes(xmlViewPort);
                    xmlViewPortRoot.AppendChild(xmlViewPort);

                    // Raised before the parameters are written, so any subscriber can refresh
                    // these values first.
                    viewPortPair.Value.RaiseUpdateCameraSettings();

                    foreach (var p in viewPortPair.Value.List)
                    {
                        // Each parameter becomes a child element named by its PropertyName, which
                        // Load uses to find it again.
                        XmlElement xmlParam = doc.CreateElement(p.PropertyName);
                        p.WriteAttributes(xmlParam);
                        xmlViewPortRoot.AppendChild(xmlParam);
                    }

                    xmlLayout.AppendChild(xmlViewPortRoot);
                }

                rootNode.AppendChild(xmlLayout);
            }

            return doc;
        }

        /// <summary>
        /// Reads back a document in the shape GetXmlDocument writes. A missing or empty Root leaves
        /// all settings unchanged. Elements or values that match nothing are skipped, so a partial
        /// file only updates what it names.
        /// </summary>
        public override void Load(XmlDocument doc)
        {
            XmlNode? rootNode = doc.SelectSingleNode("Root");
            if (rootNode != null && rootNode.HasChildNodes)
            {
                // Each child of Root is taken as an XmlElement, which holds for documents written
                // by GetXmlDocument.
                foreach (XmlElement layoutNode in rootNode.ChildNodes)
                {
                    ViewportsLayoutType viewportsLayoutType;
                    // GetElementsByTagName searches all descendants, and Item(0) takes the first
                    // match or null if there is none. A Layout element without a LayoutType is
                    // skipped.
                    var viewportsLayoutTypeNode = layoutNode.GetElementsByTagName(XmlNameLayoutType).Item(0);
                    if (viewportsLayoutTypeNode != null)
                    {
                        var viewportsLayoutTypeParams = new EnumParam(XmlNameLayoutType, XmlNameLayoutType, typeof(ViewportsLayoutType));
                        viewportsLayoutTypeParams.ReadAttributes(viewportsLayoutTypeNode.Attributes);
                        viewportsLayoutType = (ViewportsLayoutType)viewportsLayoutTypeParams.Value;
                        // A layout type with no entry in Layouts is skipped.
                        var layout = Layouts.FirstOrDefault(x => x.ViewportLayoutType == viewportsLayoutType);
                        if (layout != null)
                        {
                            var viewportMaximized = layoutNode.GetElementsByTagName(XmlNameMaximizedViewPortId).Item(0);
                            if (viewportMaximized != null)
                            {
                                IntParam nodeViewPortIdParamMaximized = new IntParam(XmlNameMaximizedViewPortId, XmlNameMaximizedViewPortId, ControlParamEnum.None);
                                nodeViewPortIdParamMaximized.Minimum = -1;
                                nodeViewPortIdParamMaximized.ReadAttributes(viewportMaximized.Attributes);
                                // The value is stored as read, even when it names no pane of this
                                // layout; BaseLayout resolves it when the load event fires.
                                layout.MaximizedViewPortId = nodeViewPortIdParamMaximized.Value;
                            }
                            else
                            {
                                // Without a stored MaximizedViewPortId, the layout loads
                                // unmaximized.
                                layout.MaximizedViewPortId = -1;
                            }

                            // Matches only elements named exactly ViewPort, not ViewPortId. A
                            // ViewPort element without a ViewPortId, or with an id absent from
                            // this layout's dictionary, is skipped.
                            foreach (XmlElement nodeViewPortRoot in layoutNode.GetElementsByTagName(XmlNameViewPort))
                            {
                                IntParam nodeViewPortIdParam = new IntParam(XmlNameViewPortId, XmlNameViewPortId, ControlParamEnum.None);
                                nodeViewPortIdParam.Minimum = 0;
                                var viewportXml = nodeViewPortRoot.GetElementsByTagName(XmlNameViewPortId).Item(0);
                                if (viewportXml != null)
                                {
                                    nodeViewPortIdParam.ReadAttributes(viewportXml.Attributes);
                                    int viewportId = nodeViewPortIdParam.Value;

                                    if (layout.ViewPortSettings.TryGetValue(viewportId, out ViewportSettings? viewportSetting))
                                    {
                                        foreach (var p in viewportSetting.List)
                                        {
                                            // A parameter missing from the file keeps its current
                                            // value.
                                            var xmlParam = nodeViewPortRoot.GetElementsByTagName(p.PropertyName).Item(0);
                                            if (xmlParam != null)
                                            {
                                                p.ReadAttributes(xmlParam.Attributes);
                                            }
                                        }
                                        // Raised for each pane after all its parameters are read;
                                        // the layout's event follows after all panes. That way
                                        // BaseLayout.OnSettingsLoaded resolves MaximizedViewPortId
                                        // against updated panes, and an id that matches no pane
                                        // leaves the layout unmaximized.
                                        viewportSetting.RaiseSettingsLoaded();
                                    }
                                }
                            }

                            layout.RaiseSettingsLoaded();
                        }
                    }
                }
            }
        }
    }
}
