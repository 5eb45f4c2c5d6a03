/*
 * Places immediate-mode GUI controls on a grid of 9 columns by 10 rows spanning the screen,
 * turning cell indices and optional spans into pixel rectangles. Cell size is computed once, in
 * the static constructor, from the screen size at first use, so later resolution or orientation
 * changes do not resize the grid. The constructor also sets the button font size and text colour
 * of the current GUI skin, and the single-cell Button draws with that button style.
 */
using UnityEngine;

public static class GUIGrid
{
    private const int Rows = 10;
	private const int Columns = 9;

    private static int cellWidth;
	private static int cellHeight;

    static GUIGrid(){
		// Integer division rounds down: a 1920x1080 screen gives cells of 213x108 pixels, leaving
		// 3 unused pixels at the right edge.
		if(Screen.width > Screen.height)
		{
            cellWidth = Screen.width / Columns;
			cellHeight = Screen.height / Rows;
        }
		else
		{
			cellWidth = Screen.width / Columns;
			cellHeight = Screen.height / Rows;
		}

		// defaultSkin refers to the GUI.skin object itself, so the changes below alter that skin's
		// shared button style for every control that uses it.
		if(defaultSkin == null){
			defaultSkin = GUI.skin;
		}

		defaultSkin.button.fontSize = 14;
		defaultSkin.button.normal.textColor = new Color(1, 1, 1);

    }

	private static GUISkin defaultSkin;

	private static GUIStyle GetLabelStyle(){
		return defaultSkin.button;
	}

	/// <summary>
	/// Builds a new style on every call: 30-point black text.
	/// </summary>
	private static GUIStyle LabelStyle(){
		return new GUIStyle { fontSize = 30, normal = { textColor = new Color(0, 0, 0) } };
	}

    public static bool Button(int column, int row, string label)
	{
		return GUI.Button(new Rect(cellWidth * column, cellHeight * row, cellWidth, cellHeight), label, GetLabelStyle());
    }

	/// <summary>
	/// Spans width by height cells and draws with the current GUI skin instead of defaultSkin's
	/// button style.
	/// </summary>
	public static bool Button(int column, int row, int width, int height, string label)
	{
		return GUI.Button(new Rect(cellWidth * column, cellHeight * row, cellWidth * width, cellHeight * height), label);
	}

	public static bool RepeatButton(int column, int row, string label)
	{
		return GUI.RepeatButton(new Rect(cellWidth * column, cellHeight * row, cellWidth, cellHeight), label);
	}

	public static void Box(int column, int row, string label)
	{
		GUI.Box(new Rect(cellWidth * column, cellHeight * row, cellWidth, cellHeight), label);
	}

	public static void Box(int column, int row, int width, int height, string label)
	{
		GUI.Box(new Rect(cellWidth * column, cellHeight * row, cellWidth * width, cellHeight * height), label);
	}

	public static string TextField(int column, int row, string label)
	{
		return GUI.TextField(new Rect(cellWidth * column, cellHeight * row, cellWidth, cellHeight), label);
	}

	/// <summary>
	/// Here width is in pixels, not cells. The sizes set on GUI.skin stay for every later slider:
	/// on a 1920x1080 screen the track and thumb are 54 pixels high and the thumb is 76.8 pixels
	/// wide. The value is printed half a cell below the row's top, shifted right by half the width.
	/// </summary>
	public static float HorizontalSlider(float value, int column, int row, int width, float min = -1, float max = 1)
	{
		GUI.skin.horizontalSlider.fixedHeight = Screen.height / 20f;
		GUI.skin.horizontalSliderThumb.fixedHeight = Screen.height / 20f;
		GUI.skin.horizontalSliderThumb.fixedWidth = Screen.width / 25f;
		GUI.Label(new Rect(cellWidth * column +  width/2, cellHeight * row + cellHeight/2, width, cellHeight/3f), value.ToString());
		return GUI.HorizontalSlider(new Rect(cellWidth * column, cellHeight * row, width, cellHeight/3f), value, min, max);
	}

	public static float HorizontalSlider(float value, int column, int row, int width, string label, float min = -1, float max = 1)
	{
		GUI.skin.horizontalSlider.fixedHeight = Screen.height / 20f;
		GUI.skin.horizontalSliderThumb.fixedHeight = Screen.height / 20f;
		GUI.skin.horizontalSliderThumb.fixedWidth = Screen.width / 25f;
		// The labelled variant prints "label:  value" half a cell above the row in the 30-point
		// black style.
		GUI.Label(new Rect(cellWidth * column +  width/2, cellHeight * row - cellHeight/2, width, cellHeight/3f), label + ":  " + value.ToString(),LabelStyle());
		return GUI.HorizontalSlider(new Rect(cellWidth * column, cellHeight * row, width, cellHeight/3f), value, min, max);
	}

}
