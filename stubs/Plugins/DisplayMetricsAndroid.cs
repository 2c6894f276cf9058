// Stand-in for the Android display-metrics plugin, written for this project.
using UnityEngine;

public static class DisplayMetricsAndroid {
	public static int WidthPixels {
		get { return Screen.currentResolution.width; }
	}
}
