/*
 * Byte-backed editor control kinds, from None (0) to SkyBox (10).
 */
namespace AlbeDor.CommonEntities.UniParams;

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
}
