/*
 * Selects objects similar to the single selected one by searching all primitives in the scene
 * manager. Lamps match on the vendor lamp name. Other scene entities match on the leading run of
 * Latin or Cyrillic letters in their name. When nothing matches, no selection call is made.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;

namespace AlbeDor.ViewModel.Commands
{
    class SelectSimilarCmd : CustomCommand
    {
        private readonly ISelection _selection;
        private readonly Model.LT.SceneManager _logicalTree;

        public SelectSimilarCmd(ISelection selection, Model.LT.SceneManager logicalTree)
        {
            _selection = selection;
            _logicalTree = logicalTree;
            Predicate = _ => _selection.Objects.Count == 1;
        }

        public override void Execute(object parameter)
        {
            // Index 0 is valid because the predicate requires exactly one selected object.
            var obj = _selection.Objects[0];
            List<LCObject> result = new List<LCObject>();
            // The lamp test comes first, so a lamp is never matched by name in the branch below.
            if (obj is LCLamp lamp)
            {
                var lamps = _logicalTree.GetPrimitives<LCLamp>();
                foreach(var l in lamps)
                {
                    if (l.LampDescriptor.Vendor.LampName == lamp.LampDescriptor.Vendor.LampName)
                    {
                        result.Add(l);
                    }
                }
            }
            else if(obj is LCSceneEntity ent)
            {
                // Captures the leading letters: the name "Lamp12" gives the prefix "Lamp". A name
                // that starts with a digit or a space does not match, and nothing is selected.
                var regex = new Regex(@"^([A-Za-zА-Яа-я])+", RegexOptions.Compiled);

                if (regex.IsMatch(ent.Name))
                {
                    string name = regex.Match(ent.Name).Value;

                    var entities = _logicalTree.GetPrimitives<LCSceneEntity>();
                    foreach(var e in entities)
                    {
                        // This is a plain prefix test, so the prefix "Lamp" also matches "Lamps3".
                        // The selected entity always matches itself.
                        if (e.Name.StartsWith(name))
                        {
                            result.Add(e);
                        }
                    }
                }                
            }
            // An empty result makes no call, so the current selection is left as it was.
            if(result.Count > 0)
            {
                HistoryCommandBuilder.Current.SelectObjects(result, false);
            }
        }
    }
}
