namespace AlbeDor.CommonEntities.UniParams;

/// <summary>
/// None is 0, so the default means no editor control.
/// </summary>
public enum ControlParamEnum : byte
{
	None,
	TextEdit,
	CheckEdit,
	ComboBoxEdit,
	TextEditorWithMask,
	PopupColorEdit,
	Slider,
	ExpSlider,
	ComboBoxEx,
	File,
	SkyBox,
	Hidden = None,
	TextField = TextEdit,
	TextBox = TextEdit,
	StringEdit = TextEdit,
	Line = TextEdit,
	CheckBox = CheckEdit,
	DropDownColorEditor = CheckEdit,
	Menu = ComboBoxEdit,
	ComboBox = ComboBoxEdit,
	Natural = TextEditorWithMask,
	SpinBox = TextEditorWithMask,
	SpinEditor = TextEditorWithMask,
	DoubleSpinEditor = TextEditorWithMask,
	UpDown = TextEditorWithMask,
	Color = PopupColorEdit,
	ColorPicker = PopupColorEdit,
	Percent = Slider,
	IndexSlider = ExpSlider,
	Button = ComboBoxEx,
}
