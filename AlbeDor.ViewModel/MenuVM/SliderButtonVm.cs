/*
 * A captioned slider button whose value is passed to its command and then announced to bindings on
 * every change.
 */
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.MenuVM
{
    public class SliderButtonVm : BaseButtonVM
    {
        public SliderButtonVm(string caption, float minimumValue, float maximumValue, float currentValue) : base(caption)
        {
            ButtonLabel = caption;
            Minimum = minimumValue;
            Maximum = maximumValue;
            // Set on the field because a derived class has not yet assigned Command at this point,
            // and the property setter would call it.
            _currentValue = currentValue;
        }

        public string ButtonLabel { get; set; }

        public float Minimum { get; }
        public float Maximum { get; }

        private float _currentValue;

        public float CurrentValue
        {
            get => _currentValue;
            set
            {
                // The value is not clamped to Minimum and Maximum.
                _currentValue = value;
                Command.Execute(_currentValue);
                NotifyPropertyChanged(nameof(CurrentValue));
            }
        }
    }
}
