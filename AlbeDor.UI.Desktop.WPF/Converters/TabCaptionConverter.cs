/*
 * Turns a docking selection change event into the caption of the newly selected item, so that a
 * command receives the caption.
 */
using System;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Docking.Base;

namespace AlbeDor.UI.Desktop.WPF.Converters
{
    public class TabCaptionConverter : IEventArgsConverter
    {
        public object Convert(object sender, object args)
        {
            if (args is SelectedItemChangedEventArgs e)
            {
                return e.Item.Caption;
            }
            return args;
        }
    }
}
