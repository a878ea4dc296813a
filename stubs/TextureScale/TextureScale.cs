// Stand-in for the TextureScale script: resizes a Texture2D's pixels in place with bilinear filtering.
using System;
using UnityEngine;

public static class TextureScale
{
    /// <summary>
    /// Corner pixels map onto corner pixels; each new pixel blends the four source pixels around its
    /// position. The texture is resized to newWidth x newHeight and the result applied.
    /// </summary>
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        Color[] source = tex.GetPixels();
        int width = tex.width, height = tex.height;
        var result = new Color[newWidth * newHeight];
        float stepX = newWidth > 1 ? (width - 1f) / (newWidth - 1) : 0f;
        float stepY = newHeight > 1 ? (height - 1f) / (newHeight - 1) : 0f;
        for (int y = 0; y < newHeight; y++)
        {
            float fy = y * stepY;
            int y0 = Math.Min((int)fy, height - 1), y1 = Math.Min(y0 + 1, height - 1);
            float ty = fy - y0;
            for (int x = 0; x < newWidth; x++)
            {
                float fx = x * stepX;
                int x0 = Math.Min((int)fx, width - 1), x1 = Math.Min(x0 + 1, width - 1);
                float tx = fx - x0;
                Color bottom = Color.LerpUnclamped(source[y0 * width + x0], source[y0 * width + x1], tx);
                Color top = Color.LerpUnclamped(source[y1 * width + x0], source[y1 * width + x1], tx);
                result[y * newWidth + x] = Color.LerpUnclamped(bottom, top, ty);
            }
        }
        tex.Resize(newWidth, newHeight);
        tex.SetPixels(result);
        tex.Apply();
    }
}
