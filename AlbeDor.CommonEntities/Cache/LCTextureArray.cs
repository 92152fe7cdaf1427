/*
 * Keeps an ordered list of textures in which each Id appears at most once, and derives a combined
 * Id from the texture Ids in insertion order.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;

namespace AlbeDor.CommonEntities.Cache;

public class LCTextureArray
{
    private readonly List<LCTexture> _textures;

    public LCTextureArray()
    {
        _textures = new List<LCTexture>();
    }

    public IEnumerable<LCTexture> GetTextures()
    {
        return _textures;
    }

    public int GetCount()
    {
        return _textures.Count;
    }

    public void Add(LCTexture texture)
    {
        // A texture whose Id is already present is ignored, so the first texture added with that
        // Id is the one kept.
        if (_textures.Any(x => x.Id == texture.Id))
            return;

        _textures.Add(texture);
    }

    public void Clear()
    {
        _textures.Clear();
    }

    public LCTexture GetTexture(int index)
    {
        if (index < 0 || index >= _textures.Count)
            return null;

        return _textures[index];
    }

    public int GetId() 
    {
        List<int> ids = new List<int>();
        foreach (var texture in _textures)
            ids.Add(texture.Id);

        return Helper.GetListHashCode(ids);
    }
}
