/*
 * View models that let an effect's type be switched from a property grid. Picking a CategoryTypeVM
 * runs its factory and passes the new Effect to HistoryCommandBuilder.Current.ChangeEffect instead
 * of editing the wrapped model directly.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.PropertyGridItems.Base;

public class EffectTypeVM : Notifier {
    private readonly Effect _model;
    private CategoryTypeVM _selectedItem;

    public EffectTypeVM(Effect effect) {
        _model = effect;
    }
    
    public List<CategoryTypeVM> EffectsByCategory { get; }

    public CategoryTypeVM SelectedItem {
        get => _selectedItem;
        set {
            // Reselecting the same item returns early, so no new effect is built and no change is
            // sent.
            if (_selectedItem == value) return;
            
            _selectedItem = value;
            ChangeType();
        }
    }
    
    private void ChangeType() => HistoryCommandBuilder.Current.ChangeEffect(_model, _selectedItem.Func());

    public override string ToString() => 
        _model is ShaderEffect shaderEffect ? shaderEffect.ShaderName : _model.GetType().Name;
}

public class CategoryTypeVM(string name, bool isEnabled, Func<Effect> func) : Notifier {
    public string Name { get; } = name;
    
    public bool IsEnabled { get; } = isEnabled;
    
    public Func<Effect> Func { get; } = func;

    public override string ToString() => Name;
}
