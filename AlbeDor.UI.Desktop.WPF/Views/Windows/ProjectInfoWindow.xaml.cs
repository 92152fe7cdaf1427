/*
 * Code-behind for the project info dialog marked with DialogOf for ProjectInfoDialogVM. Its
 * Coordinates_OnValidate handler checks a "latitude, longitude" text and marks anything else with
 * a warning. Both constructors pass blockName to the base window.
 */
using DevExpress.Xpf.Editors;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.DialogWindows.Settings;
using System.Globalization;
using System.Text.RegularExpressions;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows
{
    [DialogOf(typeof(ProjectInfoDialogVM))]
    public partial class ProjectInfoWindow
    {
        const string blockName = "ProjectInfoWindow";
        public ProjectInfoWindow():base(blockName)
        {
            InitializeComponent();
        }
        /// <summary>
        /// DataContext is set before InitializeComponent so markup bindings resolve against it from
        /// the start.
        /// </summary>
        public ProjectInfoWindow(object dataContext) : base(blockName)
        {
            this.DataContext = dataContext;
            InitializeComponent();
        }

        /// <summary>
        /// 经纬度验证器
        /// </summary>
        const string CoordRegex = @"^\s*(-?\d+(\.\d+)?),\s*(-?\d+(\.\d+)?)\s*$";

        private void Coordinates_OnValidate(object sender, ValidationEventArgs e)
        {
            e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Warning;
            e.ErrorContent = AlbeDor.UI.Strings.Resources.CoordNotValid;
            // Null or empty input returns before IsValid is touched, so a blank field is not
            // flagged.
            if (e.Value == null)
                return;
            var value = e.Value.ToString();
            if (string.IsNullOrEmpty(value))
                return;
            // From here each early return leaves the value invalid with the warning set above.
            e.IsValid = false;

            // No space is allowed before the comma, only after it: "31.2, 121.5" matches, "31.2
            // ,121.5" does not.
            if (!Regex.Match(value, CoordRegex, RegexOptions.IgnoreCase).Success)
                return;
            var pts = value.Split(',');
            if (pts.Length != 2)
                return;
            // The first part is latitude and the second longitude; bounds are inclusive, so
            // "90,-180" passes while "91,0" fails.
            if (double.TryParse(pts[0].Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint
                            , CultureInfo.InvariantCulture, out var lat))
            {
                if (lat < -90 || lat > 90)//纬度：范围在（-90，90）之间，即赤道为0，北纬为正数，南纬为负数
                    return;
            }
            if (double.TryParse(pts[1].Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint
                , CultureInfo.InvariantCulture, out var lon))
            {
                if (lon < -180 || lon > 180)//经度：本初子午线为0，向西为-180度，向东为180度
                    return;
            }
            e.IsValid = true;
        }
    }
}
