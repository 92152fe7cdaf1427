/*
 * Gathers fake-color state into one object: the item list, the left and right current indices, a
 * smoothing flag and the units. The constructor fills each settable property.
 */
using AlbeDor.Model.Entities.Drawable;
using System.Collections.ObjectModel;


namespace AlbeDor.UI.Desktop.WPF.Views.Controls.FakeColorControl
{
    public class FakeColorSaveLoad
    {
        public ObservableCollection<FakeColorItem> Items { get; set; }
        public int CurrentLeftIndex { get; set; }
        public int CurrentRightIndex { get; set; }
        public bool IsSmooth { get; set; }

        public Units Units { get; set; }
        public FakeColorSaveLoad(ObservableCollection<FakeColorItem> items, int currentLeft, int currentRight, bool isSmooth, Units units)
        {
            // Keeps the caller's collection reference, so later edits to that collection also
            // appear here.
            Items = items;
            CurrentLeftIndex = currentLeft;
            CurrentRightIndex = currentRight;
            IsSmooth = isSmooth;
            this.Units = units;
        }
    }
}
