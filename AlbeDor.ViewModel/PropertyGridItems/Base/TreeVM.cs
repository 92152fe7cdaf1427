/*
 * Base property grid view model for tree objects: it exposes the model's Name, routes renames
 * through HistoryCommandBuilder, and refreshes Name whenever the model raises NameChanged.
 * VisualAppearenceMap picks the control list for a view mode by calling one of four overridable
 * builders. Only the standard builder has entries here, and any unmapped mode gets an empty list.
 * Dispose removes the NameChanged handler before disposing the base.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.PropertyGridItems;
using AlbeDor.ViewModel.Utils;
using UI_Strings = AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.PropertyGridItems.Base
{
  public class TreeVM<T> : PropertyGridBaseVM<T> where T : LCObject
  {
    public TreeVM(T model) : base(model)
    {
      model.NameChanged += OnNameChanged;
    }

    public virtual string Name
    {
      get => Model.Name;
      // The setter raises no change itself; OnNameChanged refreshes the view when the model
      // reports the rename.
      set => HistoryCommandBuilder.Current.ChangeName(Model, value);
    }

    public override void Dispose()
    {
      Model.NameChanged -= OnNameChanged;
      base.Dispose();
    }

    protected override List<ControlDescription> VisualAppearenceMap(VisualAppearenceTypes type)
    {
      return type switch
      {
        VisualAppearenceTypes.Standart => GetStandardPropertyColl(),
        VisualAppearenceTypes.Attach => GetAttachPropertyColl(),
        VisualAppearenceTypes.Adding => GetAddingPropertyColl(),
        VisualAppearenceTypes.EffectDialog => GetDialogPropertyColl(),
        _ => new List<ControlDescription>()
      };
    }
    protected virtual List<ControlDescription> GetDialogPropertyColl()
    {
      return new List<ControlDescription>();
    }
    protected virtual List<ControlDescription> GetAddingPropertyColl()
    {
      return new List<ControlDescription>();
    }
    protected virtual List<ControlDescription> GetAttachPropertyColl()
    {
      return new List<ControlDescription>();
    }
    protected virtual List<ControlDescription> GetStandardPropertyColl()
    {
      return new List<ControlDescription>()
      {
        new()
        {
          // Name editing is disabled only for scene entities with a ParentId above 0: a scene
          // entity with ParentId 5 is locked, while one with ParentId 0, or any other object, is
          // editable.
          PropertyName = nameof(Name),
          DisplayName = UI_Strings.Resources.Name,
          Control = ControlEnum.TextEdit,
          IsEnabled = !(Model is AlbeDor.Model.Entities.Drawable.LCSceneEntity) || !(Model.ParentId > 0),
          Category = UI_Strings.Resources.General
        }
      };
    }

    private void OnNameChanged(object? sender, EventArgs e)
    {
      NotifyPropertyChanged(nameof(Name));
    }
  }
}
