// Plain stand-in for the Perlin noise class of Unity's procedural examples: gradient noise written anew.
using System;

/// <summary>
/// Three-dimensional gradient (Perlin) noise: smooth, about -1..1, zero at whole-number points.
/// The gradient table is shuffled from a fixed seed, so every instance gives the same noise.
/// </summary>
public class Perlin
{
    private readonly int[] _perm = new int[512];

    public Perlin()
    {
        int[] p = new int[256];
        for (int i = 0; i < 256; i++)
        {
            p[i] = i;
        }
        Random random = new Random(1234);
        for (int i = 255; i > 0; i--)
        {
            int j = random.Next(i + 1);
            (p[i], p[j]) = (p[j], p[i]);
        }
        for (int i = 0; i < 512; i++)
        {
            _perm[i] = p[i & 255];
        }
    }

    /// <summary>The noise at (x, y, z).</summary>
    public float Noise(float x, float y, float z)
    {
        int xi = (int)Math.Floor(x);
        int yi = (int)Math.Floor(y);
        int zi = (int)Math.Floor(z);
        float fx = x - xi;
        float fy = y - yi;
        float fz = z - zi;
        xi &= 255;
        yi &= 255;
        zi &= 255;
        float u = Fade(fx);
        float v = Fade(fy);
        float w = Fade(fz);
        int a = _perm[xi] + yi;
        int aa = _perm[a] + zi;
        int ab = _perm[a + 1] + zi;
        int b = _perm[xi + 1] + yi;
        int ba = _perm[b] + zi;
        int bb = _perm[b + 1] + zi;
        float x1 = Lerp(u, Grad(_perm[aa], fx, fy, fz), Grad(_perm[ba], fx - 1, fy, fz));
        float x2 = Lerp(u, Grad(_perm[ab], fx, fy - 1, fz), Grad(_perm[bb], fx - 1, fy - 1, fz));
        float y1 = Lerp(v, x1, x2);
        x1 = Lerp(u, Grad(_perm[aa + 1], fx, fy, fz - 1), Grad(_perm[ba + 1], fx - 1, fy, fz - 1));
        x2 = Lerp(u, Grad(_perm[ab + 1], fx, fy - 1, fz - 1), Grad(_perm[bb + 1], fx - 1, fy - 1, fz - 1));
        float y2 = Lerp(v, x1, x2);
        return Lerp(w, y1, y2);
    }

    /// <summary>6t^5 - 15t^4 + 10t^3: eases each cell so the noise has no creases.</summary>
    private static float Fade(float t)
    {
        return t * t * t * (t * (t * 6f - 15f) + 10f);
    }

    private static float Lerp(float t, float a, float b)
    {
        return a + t * (b - a);
    }

    /// <summary>Dot product of (x, y, z) with one of twelve cube-edge gradients picked by the hash.</summary>
    private static float Grad(int hash, float x, float y, float z)
    {
        switch (hash % 12)
        {
            case 0: return x + y;
            case 1: return -x + y;
            case 2: return x - y;
            case 3: return -x - y;
            case 4: return x + z;
            case 5: return -x + z;
            case 6: return x - z;
            case 7: return -x - z;
            case 8: return y + z;
            case 9: return -y + z;
            case 10: return y - z;
            default: return -y - z;
        }
    }
}
