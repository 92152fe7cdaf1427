/*
 * Actions on a custom shader: default, open in an editor, or refresh.
 */
namespace AlbeDor.ViewModel.DialogWindows.ChangeEffect;
public enum CustomShaderAction
{
    Default,
    OpenInEditor,
    Refresh,
}
