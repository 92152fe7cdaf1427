namespace AlbeDor.CommonEntities.Interfaces
{
    /// <summary>
    /// Settable ids, parent, mesh, transform and display flags of a graphic object; every member
    /// has a getter and a setter.
    /// </summary>
    public interface IGraphicObject
    {
        int Id { get; set; }

        int ResourceBunchId { get; set; }

        int ParentId { get; set; }

        int ObjectMeshId { get; set; }

        Transforms Transform { get; set; }

        bool Visible { get; set; }

		bool Selected { get; set; }

		bool Highlighted { get; set; }

		bool Illuminable { get; set; }
	}
}
