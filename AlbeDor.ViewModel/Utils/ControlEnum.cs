/*
 * Editor control kinds a property row can request, stored as a byte. None is the zero value, so
 * default(ControlEnum) is None. The list covers text editors, combo boxes, vector editors, colour
 * pickers, sliders, time and date controls, buttons and panels.
 */
namespace AlbeDor.ViewModel.Utils;

public enum ControlEnum : byte
{
    None,
    TextEdit,
    TextEditLostFocus,
    ComboBoxEdit,
    EntitiesComboBox,
    ComboBoxEnum,
    Vector3Degree,
    Vector3Single,
    TextEditorWithMask,
    ColorStackEdit,
    CompositeColorPopup,
    Slider,
    TimeControl,
    Timeline,
    ComboBoxLoadFile,
    Vector3Int,
    CheckBox,
    EffectTypeComboBox,
    MixingEdit,
    LogTextBox,
    ComboBoxDictionary,
    MultiComboBox,
    DateSelector,
    DocVisualizationType,
    MultilineTextEdit,
    DocVisualizationPreview,
    /// <summary>
    /// Button and panel variants follow. They differ in labels, headers and icons.
    /// </summary>
    StandaloneButton,
    Button,
    ButtonWithLabel,
    Vector3SingleWithButton,
    NumericUpDown,
    ButtonWithClearLabel,
    ButtonsPanel,
    ButtonsPanelWithoutHeader,
    ButtonsIconsPanelWithoutHeader,
    LabelWithButton,
    IntPointControl,
    UniformsList,
    OnlyText,
    UniformStandaloneButton
}
