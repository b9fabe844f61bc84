using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.QrCode;

/// <summary>
/// 二维码显示：把 LastResult（飞机档案地址 / 支付地址）编码成二维码贴图，显示在本物体的 RawImage（没有则 Image）上。
/// </summary>
public class BarcodeCam : MonoBehaviour
{
    public string LastResult;               // 要编码的内容

    private Texture2D encoded;              // 当前二维码贴图
    private const int QrSize = 512;         // 贴图边长（像素）

    /// <summary>按 LastResult 重新生成二维码并显示。</summary>
    public void Create2DTexture()
    {
        if (string.IsNullOrEmpty(LastResult))
        {
            Debug.LogWarning("[BarcodeCam] 内容为空，不生成二维码");
            return;
        }

        BarcodeWriterPixelData writer = new BarcodeWriterPixelData
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new QrCodeEncodingOptions
            {
                Width = QrSize,
                Height = QrSize,
                Margin = 1,
                CharacterSet = "UTF-8"
            }
        };
        ZXing.Rendering.PixelData data = writer.Write(LastResult);

        // PixelData 是自上而下的 BGRA；Texture2D 的第 0 行在最下面
        Color32[] pixels = new Color32[data.Width * data.Height];
        for (int y = 0; y < data.Height; y++)
        {
            int src = y * data.Width * 4;
            int dst = (data.Height - 1 - y) * data.Width;
            for (int x = 0; x < data.Width; x++, src += 4)
                pixels[dst + x] = new Color32(data.Pixels[src + 2], data.Pixels[src + 1], data.Pixels[src], data.Pixels[src + 3]);
        }

        if (encoded != null) Destroy(encoded);
        encoded = new Texture2D(data.Width, data.Height, TextureFormat.RGBA32, false);
        encoded.filterMode = FilterMode.Point;
        encoded.SetPixels32(pixels);
        encoded.Apply();

        RawImage raw = GetComponentInChildren<RawImage>(true);
        if (raw != null)
        {
            raw.texture = encoded;
        }
        else
        {
            Image img = GetComponentInChildren<Image>(true);
            if (img != null)
                img.sprite = Sprite.Create(encoded, new Rect(0, 0, encoded.width, encoded.height), new Vector2(0.5f, 0.5f));
        }
        Debug.Log("[BarcodeCam] 二维码已生成: " + LastResult);
    }

    private void OnDestroy()
    {
        if (encoded != null) Destroy(encoded);
    }
}
