/*
 * Bins lights into a uniform grid over the scene's illuminable bounding box, so each voxel knows
 * which lights can reach it. Add clears and re-sizes the grid from the spatial index. It then
 * walks, for every light, the voxels under its frustum's bounding box, keeps those the frustum
 * does not miss, and records the light's Index. GetPackets exports the grid layout and the
 * per-voxel light sets and then clears them, so each round needs Add before GetPackets.
 */
namespace AlbeDor.Engine3D.Core.LightManagement;

using System;
using System.Collections.Generic;
using System.Numerics;
using AlbeDor.Engine3D.SpatialIndex;
using AlbeDor.Mathematics;

public class VoxelGrid
{
    /// <summary>
    /// The base edge length; Resize may scale it up, and the grid is laid out with the scaled
    /// value.
    /// </summary>
    public float VoxelSize { get; set; } = 1;
    /// <summary>
    /// Keys are linear indices from GetVoxelIndex, and values are LightSourceInstance.Index values.
    /// Only voxels reached by at least one light get an entry, and a light added twice to a voxel
    /// appears once.
    /// </summary>
    private readonly Dictionary<int, HashSet<int>> _voxels;

    private int _widthInVoxels;
    private int _heightInVoxels;
    private int _depthInVoxels;

    private BoundingBox _bounds;

    /// <summary>
    /// VoxelSize scaled up by Resize for large scenes; the grid is laid out with this size.
    /// </summary>
    private float _scaledVoxelSize = 1;

    private readonly SceneSpatialIndex _sceneSpatialIndex;

    public VoxelGrid(SceneSpatialIndex sceneSpatialIndex)
    {
        _sceneSpatialIndex = sceneSpatialIndex;
        _voxels = new Dictionary<int, HashSet<int>>();
    }

    private void Resize()
    {
        Clear();
        _bounds = _sceneSpatialIndex.GetIlluminableBoundingBox();
        var size = _bounds.GetSize();
        // The scaled size is worked out from VoxelSize afresh on every Resize, so repeated Add
        // calls do not compound it. For example, a 200 × 100 × 100 box (2e6) doubles it.
        _scaledVoxelSize = VoxelSize * Math.Max(1f, (float)Math.Ceiling((size.X * size.Y * size.Z) / 1e6));

        // Dimensions round up so a partial last voxel still covers the far edge: 201 units at a
        // scaled size of 2 gives 101 voxels.
        _widthInVoxels = (int)(Math.Ceiling(size.X / _scaledVoxelSize));
        _heightInVoxels = (int)(Math.Ceiling(size.Y / _scaledVoxelSize));
        _depthInVoxels = (int)(Math.Ceiling(size.Z / _scaledVoxelSize));
    }

    public void Add(List<LightSourceInstance> lightSourceInstances)
    {
        // An empty list returns before Resize, so the bounds and dimensions stay as the previous
        // call left them.
        if (lightSourceInstances.Count == 0)
        {
            return;
        }

        Resize();

        foreach (var li in lightSourceInstances)
        {
            var frustum = li.BoundingVolume;

            var currentBB = frustum.GetBoundingBox();

            // Truncation toward zero maps a point just below the grid minimum to 0; points further
            // out give negative indices, which the clamps below handle.
            GetVoxelIndices(currentBB.Minimum, out var x0, out var y0, out var z0);

            GetVoxelIndices(currentBB.Maximum, out var xm, out var ym, out var zm);

            // The swaps make sure the loops below always run from the low index to the high one.
            if (x0 > xm)
            {
                Swap(ref x0, ref xm);
            }

            if (y0 > ym)
            {
                Swap(ref y0, ref ym);
            }

            if (z0 > zm)
            {
                Swap(ref z0, ref zm);
            }

            // Clamping keeps the range inside the grid. A light wholly outside ends with a start
            // above its end, for example x0 = 0 and xm = -3, so its loops run zero times.
            if (x0 < 0)
            {
                x0 = 0;
            }

            if (y0 < 0)
            {
                y0 = 0;
            }

            if (z0 < 0)
            {
                z0 = 0;
            }

            if (xm > _widthInVoxels - 1)
            {
                xm = _widthInVoxels - 1;
            }

            if (ym > _heightInVoxels - 1)
            {
                ym = _heightInVoxels - 1;
            }

            if (zm > _depthInVoxels - 1)
            {
                zm = _depthInVoxels - 1;
            }

            for (var i = x0; i <= xm; i++)
            {
                for (var j = y0; j <= ym; j++)
                {
                    for (var k = z0; k <= zm; k++)
                    {
                        var voxel = GetVoxelBox(i, j, k);

                        // The box range is only a coarse bound; the exact frustum test drops the
                        // voxels it misses.
                        if (frustum.Contains(voxel) == ContainmentType.Disjoint)
                        {
                            continue;
                        }

                        var voxelIndex = GetVoxelIndex(i, j, k);

                        // The first light to reach a voxel creates that voxel's set.
                        if (!_voxels.TryGetValue(voxelIndex, out var lsiList))
                        {
                            _voxels.Add(voxelIndex, new HashSet<int> { li.Index });
                        }
                        else
                        {
                            lsiList.Add(li.Index);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Empties each inner set and then the dictionary, so no stale sets stay reachable.
    /// </summary>
    private void Clear()
    {
        if (_voxels == null || _voxels.Count == 0)
        {
            return;
        }

        foreach (var value in _voxels.Values)
        {
            value.Clear();
        }

        _voxels.Clear();
    }

    private static void Swap(ref int lhs, ref int rhs)
    {
        (lhs, rhs) = (rhs, lhs);
    }

    /// <summary>
    /// Both packets are built before Clear runs; afterwards the grid holds no lights until the next
    /// Add.
    /// </summary>
    public void GetPackets(out float[] gridPacket, out float[] listPacket)
    {
        gridPacket = GetGridPacket();
        listPacket = GetListsPacket();
        Clear();
    }

    /// <summary>
    /// Holds 10 floats: the minimum and maximum corners, the three dimensions, and the reciprocal
    /// of the scaled voxel size. A scaled size of 2 gives 0.5, so a consumer multiplies instead of
    /// dividing.
    /// </summary>
    private float[] GetGridPacket()
    {
        return new float[]
        {
            _bounds.Minimum.X, _bounds.Minimum.Y, _bounds.Minimum.Z,
            _bounds.Maximum.X, _bounds.Maximum.Y, _bounds.Maximum.Z,
            _widthInVoxels, _heightInVoxels, _depthInVoxels,
            1 / _scaledVoxelSize
        };
    }

    private float[] GetListsPacket()
    {
        var hashTable = new HashTable(_voxels);
        return hashTable.GetPacket().ToArray();
    }

    /// <summary>
    /// Returns null for a voxel that no light reaches.
    /// </summary>
    private IEnumerable<int> GetVoxelsAt(int voxelIndex)
    {
        return _voxels.GetValueOrDefault(voxelIndex);
    }

    public IEnumerable<int> GetVoxelsAt(int i, int j, int k)
    {
        var voxelIndex = GetVoxelIndex(i, j, k);
        return GetVoxelsAt(voxelIndex);
    }

    /// <summary>
    /// The layout is row-major with k varying fastest. In a 4 × 3 × 5 grid, (1, 2, 3) maps to 5 ×
    /// (3 × 1 + 2) + 3 = 28; the width never enters the formula.
    /// </summary>
    private int GetVoxelIndex(int i, int j, int k)
    {
        return _depthInVoxels * (_heightInVoxels * i + j) + k;
    }

    /// <summary>
    /// Nothing here clamps the result, so positions outside the bounds give indices outside the
    /// grid.
    /// </summary>
    private void GetVoxelIndices(Vector3 position, out int i, out int j, out int k)
    {
        i = (int)((position.X - _bounds.Minimum.X) / _scaledVoxelSize);
        j = (int)((position.Y - _bounds.Minimum.Y) / _scaledVoxelSize);
        k = (int)((position.Z - _bounds.Minimum.Z) / _scaledVoxelSize);
    }

    private Vector3 GetVoxelPosition(int i, int j, int k)
    {
        var icomp = _bounds.Minimum.X + _scaledVoxelSize * i;
        var jcomp = _bounds.Minimum.Y + _scaledVoxelSize * j;
        var kcomp = _bounds.Minimum.Z + _scaledVoxelSize * k;
        return new Vector3(icomp, jcomp, kcomp);
    }

    /// <summary>
    /// A voxel spans from its own corner to the corner of the next voxel along every axis.
    /// </summary>
    private BoundingBox GetVoxelBox(int i, int j, int k)
    {
        var bbMin = GetVoxelPosition(i, j, k);
        var bbMax = GetVoxelPosition(i + 1, j + 1, k + 1);
        return new BoundingBox(bbMin, bbMax);
    }
}
