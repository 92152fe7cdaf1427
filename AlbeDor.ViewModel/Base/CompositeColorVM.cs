/*
 * Wraps a composite color for editing: it keeps a displayable result color in step with the model,
 * opens the set-color dialog through the interaction service, and writes the chosen color back
 * through Model, which raises ColorChanged.
 */
using AlbeDor.CommonEntities.Color;
using AlbeDor.ViewModel.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.ViewModel.Base
{
	public class CompositeColorVM : Notifier
	{
		private readonly IInteractionService _interactionService;
		
		private List<LampColor> _enabledColors;
		private CompositeColor _model;
		
		public Command SetColor { get; }
		public event EventHandler ColorChanged;
		public bool IsEnabled { get; set; }= true;

		public CompositeColorVM(CompositeColor model, IInteractionService interactionService, List<LampColor> enabledColors = null)
		{
			_interactionService = interactionService;
			_model = model;
			_enabledColors = enabledColors;
			CalculateResultColor();

			SetColor = new Command(OnSetColor,_=>IsEnabled);
		}

		public CompositeColor Model
		{
			get => _model;
			set
			{
				this._model = value;
				CalculateResultColor();
				ColorChanged?.Invoke(this, EventArgs.Empty);
			}
		}
		
		public RGB ResultColor { get; private set; }

		private void CalculateResultColor()
		{
			// With no enabled-lamp list the whole composite is used; otherwise GetLampColor first
			// limits it to the given lamps.
			if (_enabledColors == null)
			{
				ResultColor = _model.CalculateResultColor();
			}
			else
			{
				ResultColor = _model.GetLampColor(_enabledColors).CalculateResultColor();
			}
			NotifyPropertyChanged(nameof(ResultColor));
		}
		
		private void OnSetColor()
		{
			// The first flag is true when no list was given or it holds a White4000, Cian or V
			// lamp, the second when no list was given or it holds a Red lamp; the callback stores
			// the picked color.
			_interactionService.ShowSetColorDialog(this.Model, _enabledColors == null || _enabledColors.Any(x=>x.ColorCode == ColorCodes.White4000 || x.ColorCode == ColorCodes.Cian || x.ColorCode == ColorCodes.V),
				_enabledColors == null || _enabledColors.Any(x=>x.ColorCode == ColorCodes.Red), OnColorChanged);
		}

		private void OnColorChanged(CompositeColor newColor)
		{
			Model = newColor;
		}
	}
}
