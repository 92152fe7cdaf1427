/*
 * Stores window layouts per room; Init receives the dock and toolbar layout hosts as untyped
 * objects.
 */
using AlbeDor.Model.Rooms;

namespace AlbeDor.Model.Tools;

public interface ILayoutManager
{
    void Init(object dockLayoutManager, object toolBarLayoutManager);

    void DeleteLayouts(Rooms.Rooms room);

    void LoadLayout(Rooms.Rooms room);

    void SaveLayouts(Rooms.Rooms room);
}
