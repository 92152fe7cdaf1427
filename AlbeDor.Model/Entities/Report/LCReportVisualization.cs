/*
 * Visualization section that owns an ordered list of pages, exposed read-only so that changes go
 * through its methods. Adding, removing and inserting a page each raise PagesChanged.
 */
using System;
using System.Collections.Generic;

using UIStrings = AlbeDor.UI.Strings.Resources;

namespace AlbeDor.Model.Entities.Report;
public class LCReportVisualization : LCBaseReportChild
{
    private readonly List<LCReportVisualizationPage> _pages;

    public event Action PagesChanged;

    public LCReportVisualization() : base()
    {
        Name = UIStrings.Visualization;
        _pages = new List<LCReportVisualizationPage>();
    }

    public LCReportVisualization(int id, string name, bool isVisible)
    {
        Id = id;
        Name = name;
        Visible = isVisible;
        _pages = new List<LCReportVisualizationPage>();
    }

    public IReadOnlyCollection<LCReportVisualizationPage> Pages => _pages;

    public int IndexOfPage(LCReportVisualizationPage page)
    {
        return _pages.IndexOf(page);
    }

    public void AddPage(LCReportVisualizationPage visualizationPage)
    {
        _pages.Add(visualizationPage);
        PagesChanged?.Invoke();
    }

    public void RemovePage(LCReportVisualizationPage visualizationPage)
    {
        // PagesChanged fires even when the page was not in the list.
        _pages.Remove(visualizationPage);
        PagesChanged?.Invoke();
    }

    public void InsertInto(LCReportVisualizationPage visualizationPage, int index)
    {
        // An index outside 0..Count appends instead. For example, index 7 or -1 on three pages
        // both put the page last, and an index equal to Count also ends up last through Insert.
        if (_pages.Count < index || index < 0)
        {
            _pages.Add(visualizationPage);
        }
        else
        {
            _pages.Insert(index, visualizationPage);
        }

        PagesChanged?.Invoke();
    }

    public void MovePage(LCReportVisualizationPage visualizationPage, int index)
    {
        // An out-of-range index leaves the list unchanged. For example, moving A to 3 in [A,B,C]
        // removes A, leaving two pages, and Min(3, 2) = 2 gives [B,C,A]. No PagesChanged is raised
        // here.
        if (_pages.Count < index || index < 0)
        {
            return;
        }

        _pages.Remove(visualizationPage);
        _pages.Insert(Math.Min(index, _pages.Count), visualizationPage);
    }
}
