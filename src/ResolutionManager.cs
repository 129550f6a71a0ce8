/*
 * Sets a windowed resolution whose height is 85 percent of the monitor height, at a fixed
 * width-to-height ratio of 1.347.
 */
using UnityEngine;

public class ResolutionManager : MonoBehaviour {

    public const float MainHeightPercentage = 85f;
    public const float MainAspectRatio = 1.347f;
	public const int LoginWidthWindow = 365;
	public const int LoginHeightWindow = 450;

	public static void SetResolution() {
        int height = Mathf.RoundToInt(Screen.currentResolution.height * MainHeightPercentage / 100f);
        // For example, a 1080-pixel-high screen gives height 918 and width round(1236.546) = 1237.
        int width = Mathf.RoundToInt(MainAspectRatio * height);
        Screen.SetResolution(width, height, false);
    }
}
