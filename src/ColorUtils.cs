/*
 * Keeps a lazily built, shuffled table of nine line colours with a cursor into it. goToNextColor
 * moves the cursor forward and reshuffles after the last colour. The Rainbow helpers map a
 * progress value to a hue cycle, and grean and blue blend from white toward a tint.
 */
using UnityEngine;

public static class ColorUtils
{
		/// <summary>
		/// Stays null until the first call to getCurrentGameColor; all callers share the table and
		/// the cursor.
		/// </summary>
		private static ChangeColorEventData[] colors = null;
		private static int lastColorIndex = 0;
		public static ChangeColorEventData getCurrentGameColor ()
		{
				if (colors == null) {
						colors = new ChangeColorEventData[9];
						ChangeColorEventData color1 = new ChangeColorEventData ();
						color1.id = 1;
						color1.lines = new Color (0f, 216f / 255f, 1f, 1f);

						ChangeColorEventData color2 = new ChangeColorEventData ();
						color2.id = 2;
						color2.lines = new Color (0f, 1f, 136f / 255f, 1f);

						ChangeColorEventData color3 = new ChangeColorEventData ();
						color3.id = 3;
						color3.lines = new Color (1f, 1f, 0f, 1f);

						ChangeColorEventData color4 = new ChangeColorEventData ();
						color4.id = 4;
						color4.lines = new Color (157f / 255f, 13f / 255f, 1f, 1f);

						ChangeColorEventData color5 = new ChangeColorEventData ();
						color5.id = 5;
						color5.lines = new Color (13f / 255f, 120f / 255f, 1f, 1f);

						ChangeColorEventData color6 = new ChangeColorEventData ();
						color6.id = 6;
						color6.lines = new Color (1, 32f / 255f, 203f / 255f, 1f);

						ChangeColorEventData color7 = new ChangeColorEventData ();
						color7.id = 7;
						color7.lines = new Color (246f / 255f, 0f, 1f, 1f);

						ChangeColorEventData color8 = new ChangeColorEventData ();
						color8.id = 8;
						color8.lines = new Color (1f, 148f / 255f, 0f, 1f);

						ChangeColorEventData color9 = new ChangeColorEventData ();
						color9.id = 9;
						color9.lines = new Color (0f, 1f, 0f, 1f);

						colors [0] = color1; //blue | 0	216	255
						colors [1] = color2; //green | 0	255	136
						colors [2] = color3; //yellow | 255	255	0
						colors [3] = color4; //violet | 157	13	255
						colors [4] = color5; //blue2 | 13	120	255
						colors [5] = color6; //pink | 255	32	203
						colors [6] = color7; //purple | 246	0	255
						colors [7] = color8; //orange | 255	148	0
						colors [8] = color9; //ligt green | 0	255	0
						reShuffleColors ();
				}

				return colors [lastColorIndex];
		}

		static void reShuffleColors ()
		{
				if (colors == null) {
						getCurrentGameColor ();
				}
				// Fisher–Yates shuffle: each slot swaps with a random slot at or after it.
				for (int t = 0; t < colors.Length; t++) {
						ChangeColorEventData tmp = colors [t];
						int r = Random.Range (t, colors.Length);
						// At t = 0 the last slot holds the colour just used, so it may not move to
						// the front; this stops the same colour from showing twice in a row across
						// a reshuffle.
						if (t == 0 && r == colors.Length - 1) {
								r = 0;
						} 
						colors [t] = colors [r];
						colors [r] = tmp;
				}
		}

		public static void goToNextColor ()
		{
				if (colors == null) {
						getCurrentGameColor ();
				}
				// After index 8, reshuffles and restarts at 0; otherwise moves forward one.
				if (lastColorIndex >= colors.Length - 1) {
						reShuffleColors ();
						lastColorIndex = 0;
				} else {
						lastColorIndex++;
				}
		}

		public static Color Rainbow (float progress)
		{
				// Wraps progress into [0, 1) and picks one of six hue segments. For 0.25: div 1.5,
				// segment 1, ascending 127, descending 128, giving (128/255, 1, 0). Alpha is
				// always 100/255.
				float div = (Mathf.Abs (progress % 1) * 6);
				int ascending = (int)((div % 1) * 255);
				int descending = 255 - ascending;

				switch ((int)div) {
				case 0:
						return new Color (1f, ascending / 255f, 0f, 100f / 255f);
				case 1:
						return new Color (descending / 255f, 1f, 0f, 100f / 255f);
				case 2:
						return new Color (0f, 1f, ascending / 255f, 100f / 255f);
				case 3:
						return new Color (0f, descending / 255f, 1f, 100f / 255f);
				case 4:
						return new Color (ascending / 255f, 0f, 1f, 100f / 255f);
				default: // case 5:
						return new Color (1f, 0f, descending / 255f, 100f / 255f);
				}
		}

		public static Color ButtonsRainbow (float progress)
		{
				// Four segments, but only segment 0 has its own blend; 1 to 3 use the default. For
				// 0.1: div 0.4, ascending 102, giving (0.4, 0, 1).
				float div = (Mathf.Abs (progress % 1) * 4);
				int ascending = (int)((div % 1) * 255);
				int descending = 255 - ascending;

				switch ((int)div) {
				case 0:
						return new Color (ascending / 255f, 0f, 1f, 100f / 255f);
				default:
						return new Color (1f, 0f, descending / 255f, 100f / 255f);
				}
		}
		public static Color grean (float progress)
		{
				// Progress 0 gives opaque white; 1 gives (0, 1, 0.6, 0.7).
				return new Color (1 - progress, 1, 1 - progress * 0.4f, 1 - progress * 0.3f);
		}

		public static Color blue (float progress)
		{
				// Progress 1 gives (0.14, 0.81, 1, 0.7).
				return new Color (1 - progress * .86f, 1 - progress * .19f, 1, 1 - progress * .3f);
		}

}
