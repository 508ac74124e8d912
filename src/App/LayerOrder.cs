/*
 * Mutable ordering values from -1 up to 1000. BACKGROUND and DEFAULT_CANVAS both use 0.
 */
using UnityEngine;

namespace App
{
	public static class LayerOrder
	{
		public static int DEBUG_BUTTON = 1;
		public static int BG_CANVAS = -1;
		public static int UI_CANVAS = 2;
		public static int BACKGROUND = 0;
		public static int FULL_SCREEN = 10;
		public static int DEFAULT_CANVAS = 0;
		public static int DIALOG_BG_CANVAS = 20;
		public static int DIALOG_CANVAS = 21;
		public static int AD_CANVAS = 100;
		public static int SCENE_TRANSITION = 200;
		public static int DEBUG_MENU = 1000;
	}
}
