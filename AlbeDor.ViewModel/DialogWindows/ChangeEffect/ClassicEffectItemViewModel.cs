/*
 * An effect list item that adds a bindable bitmap thumbnail to EffectItemViewModel, passing the
 * display name and the Effect factory straight to the base.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using System.Windows.Media.Imaging;

namespace AlbeDor.ViewModel.DialogWindows.ChangeEffect
{
    public class ClassicEffectItemViewModel : EffectItemViewModel
    {

        private BitmapImage _thumbnail;

        public ClassicEffectItemViewModel(
            string name,
            System.Func<Effect> func)
            : base(name, func)
        {
        }

        public BitmapImage BitmapThumbnail
        {
            get => _thumbnail;
            set
            {
                // Reference comparison, so assigning the same BitmapImage instance raises no
                // notification.
                if (_thumbnail != value)
                {
                    _thumbnail = value;
                    NotifyPropertyChanged(nameof(BitmapThumbnail));
                }
            }
        }
    }
}
