/*
 * Holds two flags for zoom and panning; the constructor defaults both to true, but
 * default(CameraConfig) leaves both false.
 */
namespace AlbeDor.Engine3D.CameraManagement;

public struct CameraConfig
{
    public bool VariableTargetZoom;
    public bool PanEnabled;

    public CameraConfig(bool variableTargetZoom = true, bool panEnabled = true)
    {
        VariableTargetZoom = variableTargetZoom;
        PanEnabled = panEnabled;
    }
}
