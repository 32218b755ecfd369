/// <summary>
/// Configures the shared screen-font code for one specific font: Init sets its scale, line-break
/// width, row count and font height, points charBounds at this font's own table, then hands off to
/// InitBase.
/// </summary>
public class FontBasic : ScreenFontBaseClass {
	
	public FontBasic() {
	}
	
	/// <summary>
	/// 95 rows of two ints, indexed 0 to 94; the first column rises from row to row.
	/// </summary>
	protected static int[,] fontSpecificCharBounds = new int[,] {
		{0, 7},
		{10, 5},
		{17, 9},
		{26, 16},
		{42, 13},
		{55, 20},
		{75, 18},
		{93, 4},
		{99, 8},
		{107, 8},
		{116, 10},
		{127, 14},
		{142, 6},
		{150, 8},
		{159, 5},
		{165, 12},
		{177, 14},
		{192, 8},
		{202, 13},
		{215, 13},
		{228, 15},
		{243, 12},
		{255, 14},
		{269, 13},
		{282, 14},
		{296, 14},
		{311, 5},
		{317, 6},
		{323, 12},
		{339, 13},
		{356, 13},
		{371, 11}, // FONT_L
		{383, 21},
		{404, 17},
		{422, 14},
		{436, 15},
		{452, 16},
		{469, 11},
		{481, 11},
		{492, 17},
		{510, 16},
		{528, 5},
		{534, 9},
		{545, 15},
		{560, 12},
		{572, 20},
		{593, 16},
		{610, 18},
		{628, 13},
		{641, 18},
		{661, 15},
		{676, 13},
		{689, 15},
		{704, 15},
		{719, 17},
		{736, 25},
		{762, 17},
		{779, 16},
		{795, 15},
		{810, 7},
		{817, 12},
		{829, 7},
		{837, 13},
		{851, 12},
		{862, 7},
		{869, 13},
		{882, 13},
		{895, 11},
		{906, 14},
		{920, 13},
		{933, 10}, // FONT_Z
		{943, 14},
		{957, 13},
		{971, 5},
		{977, 9},
		{987, 13},
		{1000, 5},
		{1005, 19},
		{1029, 13},
		{1042, 14},
		{1057, 13},
		{1070, 14},
		{1085, 9},
		{1094, 11},
		{1105, 10},
		{1115, 13},
		{1130, 13},
		{1143, 20},
		{1163, 14},
		{1177, 14},
		{1191, 12},
		{1203, 8},
		{1212, 4},
		{1218, 8},
		{1227, 19} // FONT_tilde
	};
	
	public void Init(SystemRegistry reg, UnityEngine.Camera usedCamera) {
		
		globalScale = 1.10f;

		// 94 is the last row index of fontSpecificCharBounds.
		MAX_INDEX = 94;
		LINE_BREAK_AT_PIXEL = 1024; // in a native pixel image
		NUMBER_OR_ROWS = 2;
		FONT_HEIGHT_IN_PIXEL = 27;
		
		// These fields are all assigned before InitBase runs, so anything InitBase reads from them
		// already holds this font's values.
		charBounds = fontSpecificCharBounds;
		
		InitBase(reg, usedCamera);
	}
}
