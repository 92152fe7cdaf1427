/*
 * Two-image page built on the one-image page, adding a second file name and title with the same
 * change events and path rule. It inherits Load, so loading sets the shared resources folder used
 * by both full paths.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.Global;
using System;

namespace AlbeDor.Model.Entities.Report;
public class LCReportVisualizationPage2 : LCReportVisualizationPage1
{
    public LCReportVisualizationPage2()
    {

    }

    public LCReportVisualizationPage2(string projectPath) : base(projectPath) { }

    /// <summary>
    /// Chains to the parameterless base, so ResourcesPath stays null and both full paths return
    /// empty until Load runs.
    /// </summary>
    public LCReportVisualizationPage2(
        int id,
        string name,
        string imageFileName1,
        string imageTitle1,
        string imageFileName2,
        string imageTitle2
    )
    {
        Id = id;
        Name = name;
        ImageFileName1 = imageFileName1;
        ImageTitle1 = imageTitle1;
        ImageFileName2 = imageFileName2;
        ImageTitle2 = imageTitle2;
    }

    public override PageTypes PageType => PageTypes.Visualization2;

    public event Action ImageFileName2Changed;
    [SaveLoad]
    public string ImageFileName2
    {
        get => _imageFileName2;
        set
        {
            _imageFileName2 = value;
            ImageFileName2Changed?.Invoke();
        }
    }
    private string _imageFileName2;

    public string ImageFile2FullPath
    {
        get
        {
            // Follows the same rule as the first image: empty if the name or the folder is
            // missing, otherwise the two joined.
            if (string.IsNullOrEmpty(ImageFileName2) || string.IsNullOrEmpty(ResourcesPath))
            {
                return string.Empty;
            }

            return System.IO.Path.Combine(ResourcesPath, ImageFileName2);
        }
    }

    public event Action ImageTitle2Changed;
    [SaveLoad]
    public string ImageTitle2
    {
        get => _imageTitle2;
        set
        {
            _imageTitle2 = value;
            ImageTitle2Changed?.Invoke();
        }
    }
    private string _imageTitle2;
}
