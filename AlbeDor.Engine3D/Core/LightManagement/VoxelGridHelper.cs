/*
 * Estimates how strongly a light reaches a surface point. The result is inverse-square distance
 * falloff, times the cosine between the surface normal and the direction to the light, times an
 * angular factor read from the light's IES table. The direction is rotated into light space with
 * the light's Orientation, turned into spherical coordinates scaled to 0..1, and sampled from a
 * 360 × 180 table by nearest or bilinear lookup. Zero or negative results at each stage come back
 * as 0.
 */
using System;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Core.LightManagement;

using System.Numerics;

public static class VoxelGridHelper
{
    private const float InvPi = 0.31830987f;
    private const float InvTwoPi = 0.15915494f;

    public enum SamplingMethod : byte
    {
        Nearest = 0,
        Bilinear = 1
    }

    /// <summary>
    /// The normal need not be unit length, since the dot product is divided by its length. For
    /// example, distance 2, cosine 0.5 and angular factor 0.8 give 1/4 × 0.8 × 0.5 = 0.1.
    /// </summary>
    public static float GetIntensityOf(this Vector3 samplePoint, LightSourceInstance light, Vector3 normal, SamplingMethod samplingMethod = SamplingMethod.Bilinear)
    {
        var sampleToLight = light.Position - samplePoint;
        var distance = sampleToLight.Length();
        if (distance.IsZero())
        {
            return 0f;
        }
        var diffuseAngle = Vector3.Dot(normal, sampleToLight) / (normal.Length() * distance);
        if (diffuseAngle < 0)
        {
            return 0f;
        }
        var attenuation = GetAngleIntensityOf(sampleToLight, light, samplingMethod);
        var intensity = 1f / (distance * distance) * attenuation * diffuseAngle; // distance attenuation
        return intensity;
    }

    private static float GetAngleIntensityOf(this Vector3 pixelToLight, LightSourceInstance light,
        SamplingMethod samplingMethod = SamplingMethod.Bilinear)
    {
        var v = Vector3.Normalize(pixelToLight);
        v = Vector3.Transform(v, light.Orientation);
        v = Vector3.Normalize(v);

        // U is the azimuth around Y shifted into 0..1, and V is the angle from +Y divided by π.
        // Direction (0, 0, 1) gives U 0.25 and V 0.5, while (0, 0, -1) gives U -0.25, which is
        // raised to 0.75.
        var u = (float)Math.Atan2(v.Z, v.X);
        var v0 = (float)Math.Acos(v.Y);
        
        var U = u * InvTwoPi;

        if (U < 0f)
        {
            U += 1f;
        }

        var V = v0 < 0f ? 0f : v0 * InvPi;
        var att = light.GetIntensity(U, V, samplingMethod);

        if (att <= 0)
        {
            return 0f;
        }

        return att;
    }

    /// <summary>
    /// The table is read as 360 columns along U and 180 rows along V, stored row after row.
    /// </summary>
    private static float GetIntensity(this LightSourceInstance light, float u, float v, SamplingMethod samplingMethod = SamplingMethod.Bilinear)
    {
        var data = light.GetIesData();
        var att = 0f;
        switch (samplingMethod)
        {
            case SamplingMethod.Nearest:
                att = SampleNearestNeighbour(u, v, 360, 180, data);
                break;
            case SamplingMethod.Bilinear:
                att = SampleBilinear(u, v, 360, 180, data);
                break;
        }

        if (att <= 0)
        {
            return 0f;
        }

        return att;
    }

    /// <summary>
    /// Truncates to the texel at or below the point: U 0.5 and V 0.5 give column 179, row 89 and
    /// index 32219. The index is clamped into the array, so a shorter table does not throw.
    /// </summary>
    private static float SampleNearestNeighbour(float u, float v, int dataWidth, int dataHeight, float[] data)
    {
        if (data == null)
        {
            return 0f;
        }

        var x = (int)((u) * (dataWidth - 1));
        var y = (int)((v) * (dataHeight - 1));
        var idx = x + y * dataWidth;
        if (idx < 0)
        {
            idx = 0;
        }

        if (idx > data.Length - 1)
        {
            idx = data.Length - 1;
        }

        var ret = data[idx];
        if (ret <= 0)
        {
            return 0;
        }

        return ret;
    }

    /// <summary>
    /// Finds the grid cell around (u, v) by stepping in texel widths until a step passes the
    /// coordinate, then blends the four corner values linearly.
    /// </summary>
    private static float SampleBilinear(float u, float v, int textureWidth, int textureHeight, float[] textureData)
    {
        if (textureData == null)
        {
            return 0f;
        }

        var du = 1f / textureWidth;
        var dv = 1f / textureHeight;

        // For u 0.2503 and du 1/360, the scan stops at p 91, giving umax of about 0.2528 and umin
        // of 0.25.
        float umax;
        var p = 0;
        while (true)
        {
            umax = p * du;
            if (u < umax)
            {
                break;
            }

            p++;
        }

        var umin = umax - du;

        umin = Saturate(umin);
        umax = Saturate(umax);

        if (umax < umin)
        {
            Swap(ref umin, ref umax);
        }

        // When saturation collapses a cell to zero width, here or in the matching check for v
        // (which v of exactly 1 reaches), the sample is 0 instead of a division by zero.
        if ((umax - umin).IsZero())
        {
            return 0;
        }

        float vmax;
        var q = 0;
        while (true)
        {
            vmax = q * dv;
            if (v < vmax)
            {
                break;
            }

            q++;
        }

        var vmin = vmax - dv;
        vmin = Saturate(vmin);
        vmax = Saturate(vmax);
        if (vmax < vmin)
        {
            Swap(ref vmin, ref vmax);
        }

        if ((vmax - vmin).IsZero())
        {
            return 0;
        }

        var xmin = (int)(umin * (textureWidth - 1));
        var xmax = (int)(umax * (textureWidth - 1));
        var ymin = (int)(vmin * (textureHeight - 1));
        var ymax = (int)(vmax * (textureHeight - 1));

        // These indices are not clamped, so they stay in range only when the table holds at least
        // 360 × 180 values.
        var xmin_ymin = xmin + ymin * textureWidth;
        var xmin_ymax = xmin + ymax * textureWidth;
        var xmax_ymin = xmax + ymin * textureWidth;
        var xmax_ymax = xmax + ymax * textureWidth;

        var f00 = textureData[xmin_ymin];
        var f01 = textureData[xmax_ymin];
        var f10 = textureData[xmin_ymax];
        var f11 = textureData[xmax_ymax];

        // Blends along v at both column edges first, then along u between those two results.
        var nx0 = f00 + (v - vmin) * (f10 - f00) / (vmax - vmin);
        var nx1 = f01 + (v - vmin) * (f11 - f01) / (vmax - vmin);

        var ny = nx0 + (u - umin) * (nx1 - nx0) / (umax - umin);

        if (ny <= 0)
        {
            return 0;
        }

        return ny;
    }

    private static float Saturate(float val)
    {
        return Clamp(val, 0, 1);
    }

    /// <summary>
    /// The negated comparisons send NaN to low, since every comparison with NaN is false.
    /// </summary>
    private static float Clamp(float val, float low, float high)
    {
        if (!(val > low))
        {
            return low;
        }

        if (!(val < high))
        {
            return high;
        }

        return val;
    }

    private static void Swap(ref float lhs, ref float rhs)
    {
        (lhs, rhs) = (rhs, lhs);
    }
}
