/*
 * A named lamp group with an editable name and a read-only Id.
 */
namespace AlbeDor.Model.Interfaces
{
    public interface IGroupLamps
    {
        string Name { get; set; }
        int Id { get; }
    }
}
