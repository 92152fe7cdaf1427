/*
 * Creates a default effect attached to the given playing-entity parent.
 */
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Playing.Effects;

namespace AlbeDor.Model.Utils;

public interface IEffectFactory
{
    Effect CreateDefault(Interfaces.IPlayingEntity parent);
}
