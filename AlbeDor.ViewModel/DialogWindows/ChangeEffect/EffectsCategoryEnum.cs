/*
 * Effect categories: classic effects, standard shaders and user shaders.
 */
namespace AlbeDor.ViewModel.DialogWindows.ChangeEffect;
public enum EffectsCategoryEnum
{
    Classic,
    StandardShaders,
    UsersShaders
}
