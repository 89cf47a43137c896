// Stand-in for the Perlin noise class of Unity's procedural examples (not its code): gradient noise between -1 and 1.
using System;

public class Perlin
{
    readonly int[] permutation = new int[512];
    readonly float[,] gradients = new float[256, 3];

    public Perlin()
    {
        var random = new Random(1);
        for (int i = 0; i < 256; i++)
        {
            permutation[i] = i;
            double theta = random.NextDouble() * 2 * Math.PI, z = random.NextDouble() * 2 - 1, r = Math.Sqrt(1 - z * z);
            gradients[i, 0] = (float)(r * Math.Cos(theta));
            gradients[i, 1] = (float)(r * Math.Sin(theta));
            gradients[i, 2] = (float)z;
        }
        for (int i = 255; i > 0; i--)
        {
            int j = random.Next(i + 1);
            (permutation[i], permutation[j]) = (permutation[j], permutation[i]);
        }
        for (int i = 0; i < 256; i++) permutation[256 + i] = permutation[i];
    }

    public float Noise(float x, float y, float z)
    {
        int X = (int)Math.Floor(x), Y = (int)Math.Floor(y), Z = (int)Math.Floor(z);
        float fx = x - X, fy = y - Y, fz = z - Z;
        float sum = 0;
        for (int corner = 0; corner < 8; corner++)
        {
            int dx = corner & 1, dy = corner >> 1 & 1, dz = corner >> 2 & 1;
            int g = permutation[permutation[permutation[(X + dx) & 255] + ((Y + dy) & 255)] + ((Z + dz) & 255)];
            float px = fx - dx, py = fy - dy, pz = fz - dz;
            float weight = Fade(dx == 1 ? fx : 1 - fx) * Fade(dy == 1 ? fy : 1 - fy) * Fade(dz == 1 ? fz : 1 - fz);
            sum += weight * (gradients[g, 0] * px + gradients[g, 1] * py + gradients[g, 2] * pz);
        }
        return Math.Max(-1, Math.Min(1, sum * 2));
    }

    static float Fade(float t) { return t * t * t * (t * (t * 6 - 15) + 10); }
}
