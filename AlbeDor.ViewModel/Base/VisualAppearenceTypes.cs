namespace AlbeDor.ViewModel.Base
{
    /// <summary>
    /// The situation a property grid shows an object in; each view model picks its rows by it.
    /// None is read as Standart.
    /// </summary>
    public enum VisualAppearenceTypes
    {
        None,
        Standart,
        Adding,
        AddingDXF,
        Attach,
        EffectDialog,
        IsTempObject
    }
}
