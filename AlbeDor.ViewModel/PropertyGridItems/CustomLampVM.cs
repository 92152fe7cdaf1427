/*
 * Lamp view model for an ordinary custom lamp; the flux is shown read-only, taken from the
 * luminary's light flux.
 */
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.PropertyGridItems
{
    /// <summary>
    /// Соответствующий класс для обычного точечно источника света 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class CustomLampVM<T> : LampVM<T> where T : LCCustomLamp
    {
        public CustomLampVM(T model, SceneManager sceneManager, IRoomManager roomManager, IColorsMap colorsMap, IInteractionService interactionService) : base(model, sceneManager, roomManager, colorsMap, interactionService)
        {
        }
        /// <summary>
        /// Uses the same spaced-thousands format and trim as the direct-view lamp.
        /// </summary>
        public override string Flux => Model.Luminary.LightFlux.ToString("# ##0.##").Trim();
    }
}
