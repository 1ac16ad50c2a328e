/*
 * Builds 1D gradient noise from a seeded permutation and gradient table, sums four octaves of it
 * into a terrain height, and samples that height into a reused vertex array or a minimum search.
 * The constructor fills the tables, so Noise1, Height, Vertices and MinHeight all depend on its
 * seed.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PixelatedHoverboardShooter
{
    public class Terrain
    {
        private const int NumSamplingPoints = 500;
        private const float SamplingInterval = 3.0f;
        private const int B = 256;

        private float[] g1;
        private int[] p;

        private VertexPositionTexture[] vertices = new VertexPositionTexture[NumSamplingPoints * 2];

        public Terrain(int seed)
        {
            Random RNG = new Random(seed);
            g1 = new float[B + B + 2];
            p = new int[B + B + 2];

            int i;
            for (i = 0; i < B; i++)
            {
                p[i] = i;
                // RNG.Next() % 512 - 256 lies in -256..255, so each gradient falls between -1 and
                // about 0.996.
                g1[i] = (float)(RNG.Next() % (B + B) - B) / B;
            }

            // i is 256 after the first loop, so this swaps each index from 255 down to 1 with a
            // random slot in 0..255.
            while (--i != 0)
            {
                int k = p[i];
                int j = RNG.Next() % B;
                p[i] = p[j];
                p[j] = k;
            }

            for (i = 0; i < B + 2; i++)
            {
                p[B + i] = p[i];
                g1[B + i] = g1[i];
            }
        }

        public static float S_Curve(float t)
        {
            return t * t * (3.0f - 2.0f * t);
        }

        public static float Lerp(float t, float a, float b)
        {
            return (a) + (t) * ((b) - (a));
        }

        public float Noise1(float arg)
        {
            int bx0, bx1;
            float rx0, rx1, sx, t, u, v, vec0, vec1, vec;
            float x = arg;

            vec = x;
            // The offset keeps vec positive, so the int cast floors it for arguments down to
            // -4096.
            vec += 4096.0f;
            bx0 = ((int)vec) & (B - 1);
            bx1 = (bx0 + 1) & (B - 1);
            rx0 = vec - (int)vec;
            rx1 = rx0 - 1.0f;

            sx = S_Curve(rx0);

            // Each gradient is scaled by the distance to its lattice point, so the noise is 0 at
            // every integer argument. At 0.5 it is 0.25 * (g1[p[0]] - g1[p[1]]).
            u = rx0 * g1[(p[bx0])];
            v = rx1 * g1[(p[bx1])];

            return Lerp(sx, u, v);
        }

        public float Height(float x)
        {
            if (x < 0)
            {
                return Globals.TerrainBase;
            }

            // Frequencies double from 0.00125, with weights 4, 2, 1 and 1. At x = 0 every term is
            // 0, so Height(0) equals TerrainBase and matches the x < 0 branch.
            float result = 4 * Noise1(x * 0.5f * 0.0025f) +
                           2 * Noise1(x * 1 * 0.0025f) +
                           1 * Noise1(x * 2 * 0.0025f) +
                           1 * Noise1(x * 4 * 0.0025f);

            return Math.Abs(result * Globals.TerrainHeight + Globals.TerrainBase);
        }

        public VertexPositionTexture[] Vertices(float startingFrom)
        {
            // Sample i reads world x = startingFrom - 400 + 3i but is placed at screen x 3i, so
            // the 500 samples span 0 to 1497.
            startingFrom -= Globals.CameraOffset;
            for (int i = 0; i < NumSamplingPoints; i++)
            {
                float x = i * SamplingInterval + startingFrom;
                float h = Height(x);

                // Even slots hold the curve point and odd slots hold the base at height 0 for the
                // same x. The same array is overwritten on every call.
                vertices[i * 2].Position = new Vector3(i * SamplingInterval, h, 1);
                vertices[i * 2].TextureCoordinate.X = h - 5;
                vertices[i * 2].TextureCoordinate.Y = h;

                vertices[i * 2 + 1].Position = new Vector3(i * SamplingInterval, 0, 1);
                vertices[i * 2 + 1].TextureCoordinate.X = h - 8;
                vertices[i * 2 + 1].TextureCoordinate.Y = 0;
            }

            return vertices;
        }

        public float MinHeight(float x, float y)
        {
            float min = 10000;
            // Sampling runs from ten intervals before x up to y. With x = 100 and y = 150 it reads
            // 90, 91 and so on up to 150. If y < x, no sample is taken and 10000 is returned.
            float interval = (y - x) / 50.0f;
            float t = x - 10 * interval;

            while (t <= y)
            {
                min = Math.Min(Height(t), min);
                t += interval;
            }

            return min;
        }
    }
}
