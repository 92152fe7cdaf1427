/*
 * Three-image page extending the two-image page with a third file name and title. All three full
 * paths share the resources folder set by the project-path constructor or by the inherited Load,
 * and PageType reports Visualization3.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.Global;
using System;

namespace AlbeDor.Model.Entities.Report;
public class LCReportVisualizationPage3 : LCReportVisualizationPage2
{
    public LCReportVisualizationPage3()
    {

    }

    public LCReportVisualizationPage3(string projectPath) : base(projectPath) { }

    /// <summary>
    /// The property setters here invoke their events, but no handler can be attached before
    /// construction ends, so nothing is notified. ResourcesPath stays null until Load runs.
    /// </summary>
    public LCReportVisualizationPage3(
        int id,
        string name,
        string imageFileName1,
        string imageTitle1,
        string imageFileName2,
        string imageTitle2,
        string imageFileName3,
        string imageTitle3
    )
    {
        Id = id;
        Name = name;
        ImageFileName1 = imageFileName1;
        ImageTitle1 = imageTitle1;
        ImageFileName2 = imageFileName2;
        ImageTitle2 = imageTitle2;
        ImageFileName3 = imageFileName3;
        ImageTitle3 = imageTitle3;
    }

    public override PageTypes PageType => PageTypes.Visualization3;

    public event Action ImageFileName3Changed;
    [SaveLoad]
    public string ImageFileName3
    {
        get => _imageFileName3;
        set
        {
            _imageFileName3 = value;
            ImageFileName3Changed?.Invoke();
        }
    }
    private string _imageFileName3;

    public string ImageFile3FullPath
    {
        get
        {
            // Returns an empty string when the third name or the folder is missing, otherwise the
            // two joined by Path.Combine.
            if (string.IsNullOrEmpty(ImageFileName3) || string.IsNullOrEmpty(ResourcesPath))
            {
                return string.Empty;
            }

            return System.IO.Path.Combine(ResourcesPath, ImageFileName3);
        }
    }

    public event Action ImageTitle3Changed;
    [SaveLoad]
    public string ImageTitle3
    {
        get => _imageTitle3;
        set
        {
            _imageTitle3 = value;
            ImageTitle3Changed?.Invoke();
        }
    }
    private string _imageTitle3;
}
