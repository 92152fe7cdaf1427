/*
 * Draws an opaque yellow box around the selection: it shows when something is selected and the
 * application setting for selection bounding boxes is on, hides otherwise, and follows
 * transform-box changes while visible.
 */
using AlbeDor.Engine3D.Core;
using AlbeDor.Engine3D.VCL;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;
using System;
using AlbeDor.ViewModel.Base;
using Vector4 = System.Numerics.Vector4;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities.Enums;

namespace AlbeDor.ViewModel.Blocks.Components
{
	public class SelectionBoxComponentVM : BaseComponentVM
	{
		readonly ISelection _selection;
		private readonly ApplicationSettings _applicationSettings;
		
		public SelectionBoxComponentVM(ISelection selection, Engine engine, ISettingsService settingsService)
		{
			_selection = selection ?? throw new ArgumentNullException(nameof(selection));
			// The settings object is read once here; later checks of SelectionBoundingBoxEnabled
			// use this instance.
			_applicationSettings = settingsService.GetSettings(SettingsType.Application) as ApplicationSettings;
			
			_component = new VisualBox();
			engine.RegisterVcl(SelectionBox);
			SelectionBox.Color = new Vector4(1f, 1f, 0f, 1f);
			_selection.TransformBoxChanged += Sel_TransformBoxChanged;
			_selection.Changed += Sel_Changed;
		}

		public override void Show()
		{
			// Syncing before showing matters because transform changes are ignored while hidden,
			// so the box would otherwise appear at a stale position.
			Update();
			base.Show();
		}
		private VisualBox SelectionBox
		{
			get { return (VisualBox)_component; }
		}
		
		void Sel_Changed(object sender, EventArgs e)
		{
			// An empty selection hides the box whatever the setting.
			if (_selection.Type == SelectionType.None)
			{
				Hide();
				return;
			}
			
			if (_applicationSettings.SelectionBoundingBoxEnabled == true)
			{
				Show();
			}
			else
			{
				Hide();
			}
		}

		void Update()
		{
			SelectionBox.Transform = _selection.GetTransforms;
		}
		
		void Sel_TransformBoxChanged(object sender, TransformsEventArgs e)
		{
			if (IsVisible)
			{
				SelectionBox.Transform = e.Transforms;
			}
		}
	}
}
