/*
 * Plain holder that bundles a project with its saved scene objects and its scenarios.
 */
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.Model.Entities.Playing;
using System.Collections.Generic;

namespace  AlbeDor.Model.Base
{
    public class ExtendedProjectData
    {
        public Project Project { get; set; }
        public SaveLoadDto Objects { get; set; }
        public IEnumerable<Scenario> Scenarios { get; set; }
    }
}
