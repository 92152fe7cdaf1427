/*
 * Visualization page with one image file name and title. Each setter raises its change event on
 * every assignment, even when the value is unchanged. Load sets the resources folder and appends
 * the page to the first visualization section found, and Page2 and Page3 inherit this behavior.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AlbeDor.Model.Entities.Report;
public class LCReportVisualizationPage1 : LCReportVisualizationPage, ISaveLoad
{
    protected string ResourcesPath;

    public LCReportVisualizationPage1()
    {

    }

    public LCReportVisualizationPage1(string projectPath)
    {
        ResourcesPath = LCFileManager.GetVisualizationFolderPath(projectPath);
    }

    public LCReportVisualizationPage1(
        int id,
        string name,
        string imageFileName1,
        string imageTitle1
    )
    {
        Id = id;
        Name = name;
        ImageFileName1 = imageFileName1;
        ImageTitle1 = imageTitle1;
    }

    public override PageTypes PageType => PageTypes.Visualization1;

    public event Action ImageFileName1Changed;
    [SaveLoad]
    public string ImageFileName1
    {
        get => _imageFileName1;
        set
        {
            _imageFileName1 = value;
            ImageFileName1Changed?.Invoke();
        }
    }

    private string _imageFileName1;

    public string ImageFile1FullPath
    {
        get
        {
            // Returns empty when either part is missing, which includes any page built without a
            // project path and not yet loaded. Otherwise, for example, folder res and file a.png
            // give res joined to a.png with the platform separator, and a rooted file name is
            // returned as is.
            if (string.IsNullOrEmpty(ImageFileName1) || string.IsNullOrEmpty(ResourcesPath))
            {
                return string.Empty;
            }

            return Path.Combine(ResourcesPath, ImageFileName1);
        }
    }

    public event Action ImageTitle1Changed;
    [SaveLoad]
    public string ImageTitle1
    {
        get => _imageTitle1;
        set
        {
            _imageTitle1 = value;
            ImageTitle1Changed?.Invoke();
        }
    }
    private string _imageTitle1;

    public void Save(string projectFolderPath)
    {
    }

    public void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
    {
        ResourcesPath = LCFileManager.GetVisualizationFolderPath(projectFolderPath);
        // Requires an LCReportVisualization in primitives; if there is none, Parent is null and
        // AddPage throws. Pages join the section in the order in which their Load calls run.
        Parent = primitives.OfType<LCReportVisualization>().FirstOrDefault();
        Parent.AddPage(this);
    }
}
