/*
 * Byte-backed settings groups, 16 members from Application (0) to REST (15).
 */
namespace AlbeDor.CommonEntities.Enums;

public enum SettingsType : byte
{
	Application,
	Engineering,
	LightSettings,
	LightSettingsViewerOnly,
	RenderingSettings_Project,
	Project,
	Converter,
	ViewPortSettings,
	RenderTool,
	ReportSettings,
	GameModeSettings,
	VideoMaker,
	Hardware,
	Scheduler,
	Modbus,
	REST
}
