using AlbeDor.Model.Entities.Report;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using System.Collections.Generic;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    /// <summary>
    /// Moves every given page one step up (-1) or down (+1) in its parent report.
    /// </summary>
    public class UpDownVisualizationPages : IAppCommand
    {
        private readonly Dictionary<LCReportVisualizationPage, int> _pageIndexes;
        private readonly int _indexIncrement;
        public UpDownVisualizationPages(List<LCReportVisualizationPage> pages, bool isUp)
        {
            DisplayName = Resources.ChangeOrder;
            _indexIncrement = isUp ? -1 : 1;
            _pageIndexes = [];
            foreach (var page in pages)
            {
                // Original indices are captured now; Undo moves each page back to exactly this
                // index.
                _pageIndexes[page] = page.Parent.IndexOfPage(page);
            }
        }

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }

        public void Execute()
        {
            MovePage(_indexIncrement);
        }

        public void Undo()
        {
            // An increment of zero means "return to the stored index", not "stay put".
            MovePage(0);
        }

        private void MovePage(int indexIncrement)
        {
            // Pages are processed in an order where an earlier move never shifts a later page:
            // moving down goes from the last page up, moving up from the first page down, and
            // Undo runs in the reverse order of Execute.
            var pageItems = new List<KeyValuePair<LCReportVisualizationPage, int>>(_pageIndexes);
            bool descending = indexIncrement == 0 ? _indexIncrement < 0 : indexIncrement > 0;
            pageItems.Sort((a, b) => descending ? b.Value.CompareTo(a.Value) : a.Value.CompareTo(b.Value));
            foreach (var pageItem in pageItems)
            {
                var oldIndex = pageItem.Value;
                var page = pageItem.Key;
                var report = page.Parent;
                var newIndex = oldIndex + indexIncrement;
                // Moves that would fall outside 0..Count-1 are skipped silently, so a page already
                // first cannot go further up; pages with no parent are skipped too.
                if (report != null && newIndex < report.Pages.Count && newIndex >= 0)
                {
                    report.MovePage(page, newIndex);
                }
            }
        }
    }
}
