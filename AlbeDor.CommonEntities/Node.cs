/*
 * Pairs an id with a transform, both fixed at construction.
 */
namespace AlbeDor.CommonEntities
{
    public class Node(int id, Transforms tr)
    {
        public int Id { get; } = id;
        public Transforms Transform { get; } = tr;
    }
}
