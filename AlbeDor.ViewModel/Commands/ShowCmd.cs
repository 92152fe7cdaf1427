/*
 * Base class for the visibility commands. Subclasses supply the objects, and Execute maps each one
 * to the Show flag. The visibility change and the selection of the same objects are then recorded
 * inside one history container.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.Services;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.ViewModel.Commands
{
    abstract class ShowCmd : CustomCommand
    {
        protected readonly bool Show;

        public ShowCmd(bool show)
        {            
            Show = show;
        }
        
        public override void Execute(object parameter)
        {
            // ToDictionary throws on a repeated key, so GetEntities must return each object only
            // once.
            var map = GetEntities().ToDictionary(a => a, _ => Show);
            Execute(map);
        }

        protected void Execute(Dictionary<LCLayeredObject, bool> map)
        {
            // An empty map opens no container, so nothing is recorded.
            if (map.Any())
            {
                HistoryCommandBuilder.Current.OpenContainer();

                HistoryCommandBuilder.Current.SetVisibility(map);
                HistoryCommandBuilder.Current.SelectObjects(map.Keys, false);

                HistoryCommandBuilder.Current.CloseContainer(null, true, true);
            }
        }

        protected abstract List<LCLayeredObject> GetEntities();
    }
}
