// Stand-in for the community TextureScale script: rescales a texture's pixels in place by bilinear
// sampling.
using UnityEngine;

public static class TextureScale {
	public static void Bilinear(Texture2D texture, int newWidth, int newHeight) {
		Color[] source = texture.GetPixels();
		int w = texture.width, h = texture.height;
		Color[] result = new Color[newWidth * newHeight];
		float ratioX = newWidth > 1 ? (w - 1f) / (newWidth - 1) : 0;
		float ratioY = newHeight > 1 ? (h - 1f) / (newHeight - 1) : 0;
		for (int y = 0; y < newHeight; y++) {
			float fy = y * ratioY;
			int y0 = (int)fy, y1 = System.Math.Min(y0 + 1, h - 1);
			float ty = fy - y0;
			for (int x = 0; x < newWidth; x++) {
				float fx = x * ratioX;
				int x0 = (int)fx, x1 = System.Math.Min(x0 + 1, w - 1);
				float tx = fx - x0;
				result[y * newWidth + x] = Lerp(Lerp(source[y0 * w + x0], source[y0 * w + x1], tx), Lerp(source[y1 * w + x0], source[y1 * w + x1], tx), ty);
			}
		}
		texture.Resize(newWidth, newHeight);
		texture.SetPixels(result);
		texture.Apply();
	}

	static Color Lerp(Color a, Color b, float t) {
		return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
	}
}
