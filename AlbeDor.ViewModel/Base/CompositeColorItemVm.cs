/*
 * Color list item: its two commands raise SetColor or AddColor with the item itself, and setting
 * Color recomputes the displayed RGB value.
 */
using System;
using AlbeDor.CommonEntities.Color;

namespace AlbeDor.ViewModel.Base
{
	public class CompositeColorItemVm : Notifier
	{
		public CompositeColorItemVm()
		{
			SetCommand = new Command(() =>
			{
				SetColor?.Invoke(this);
			});
			AddCommand = new Command(() =>
			{
				AddColor?.Invoke(this);
			});
		}

		public Command SetCommand { get; }
		public Command AddCommand { get; }

		private CompositeColor? _color;
		public event Action<CompositeColorItemVm> SetColor;
		public event Action<CompositeColorItemVm> AddColor;
		
		public CompositeColor? Color
		{
			get => _color;
			set
			{
				_color = value;
				// A cleared color shows as a freshly constructed RGB; both properties are then
				// notified.
				if (!_color.HasValue)
				{
					RgbColor = new RGB();
				}
				else
				{
					RgbColor = _color.Value.CalculateResultColor();
				}

				NotifyPropertyChanged(nameof(Color));
				NotifyPropertyChanged(nameof(RgbColor));
			}
		}

		public RGB RgbColor { get; private set; }
	}
}
