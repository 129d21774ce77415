/*
 * Captures the rendered screen into a texture, shows it on a RawImage that uses the blur material,
 * and tells that material which part of the screen the active window covers. ShowBlurr starts
 * CaptureAndApply. That coroutine hides the image and waits for the frame to finish. It then reads
 * the screen back, flips the result with FlipTextureVertically, and calls UpdateWindowRect to
 * write the window rectangle into the material's _WindowRect vector.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIBlurOverlay : MonoBehaviour
{
    public RawImage blurImage;
    public Material blurMaterial;
    public RectTransform activeWindow;
    public Camera uiCamera;
    /// <summary>
    /// Set after the first capture and not cleared in this class; while it is true, each new
    /// capture destroys the texture blurImage is currently showing.
    /// </summary>
    public bool bBlurring=false;
    public void ShowBlurr()
    {
        StartCoroutine(CaptureAndApply());
    }

    IEnumerator CaptureAndApply()
    {
        // uiCamera is not required here because UpdateWindowRect falls back to dividing by the
        // screen size when it is null.
        if (blurImage == null || blurMaterial == null || activeWindow == null)
            yield break;

        // Prevent self-capture
        blurImage.enabled = false;
        // Screen capture has to run after rendering has finished, so the coroutine waits for the
        // end of the frame before reading.
        yield return new WaitForEndOfFrame();

        int screenW = Screen.width;
        int screenH = Screen.height;

        RenderTexture rt = RenderTexture.GetTemporary(screenW, screenH, 0, RenderTextureFormat.ARGB32);
        ScreenCapture.CaptureScreenshotIntoRenderTexture(rt);

        RenderTexture prev = RenderTexture.active;
        RenderTexture.active = rt;

        Texture2D screenshot = new Texture2D(screenW, screenH, TextureFormat.RGBA32, false);
        // ReadPixels copies from the active render texture, which is why rt is made active above
        // and the previous target is restored right after.
        screenshot.ReadPixels(new Rect(0, 0, screenW, screenH), 0, 0);
        screenshot.Apply();

        RenderTexture.active = prev;
        RenderTexture.ReleaseTemporary(rt);

        // 🔧 Flip the screenshot vertically to match Unity GL coordinates
        Texture2D unflipped = screenshot;
        screenshot = FlipTextureVertically(screenshot);
        Destroy(unflipped);

        // Re-enable blur image
        blurImage.enabled = true;
        // Each call creates a new Texture2D, so the one an earlier call showed is destroyed.
        if (bBlurring)
            Destroy(blurImage.texture);
        blurImage.texture = screenshot;
        blurImage.material = blurMaterial;

        UpdateWindowRect();
        bBlurring = true;
    }


    void UpdateWindowRect()
    {
        Vector3[] corners = new Vector3[4];
        activeWindow.GetWorldCorners(corners); // Bottom-left to top-right

        Vector3 min, max;

        if (uiCamera != null)
        {
			min = uiCamera.WorldToViewportPoint(corners[0]);
			max = uiCamera.WorldToViewportPoint(corners[2]);
		}
        else
        {
            // Assume fullscreen canvas
            min = new Vector3(corners[0].x / Screen.width, corners[0].y / Screen.height, 0);
            max = new Vector3(corners[2].x / Screen.width, corners[2].y / Screen.height, 0);
        }

        // Pass to shader
        float x = min.x;
        float y = min.y;
        float w = max.x - min.x;
        float h = max.y - min.y;

        // Values are viewport fractions; for example, a 960x540 window centred on a 1920x1080
        // screen yields (0.25, 0.25, 0.5, 0.5).
        blurMaterial.SetVector("_WindowRect", new Vector4(x, y, w, h));
    }


    Texture2D FlipTextureVertically(Texture2D original)
    {
        int width = original.width;
        int height = original.height;

        Texture2D flipped = new Texture2D(width, height, original.format, false);

        Color[] pixels = original.GetPixels();
        Color[] row = new Color[width];

        for (int y = 0; y < height; y++)
        {
            System.Array.Copy(pixels, y * width, row, 0, width);
            // Source row y lands at row height-1-y, so with a height of 1080, row 0 goes to 1079
            // and row 1079 goes to 0.
            flipped.SetPixels(0, height - 1 - y, width, 1, row);
        }

        flipped.Apply();
        return flipped;
    }
}
