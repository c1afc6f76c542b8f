/*
 * Converts colours to and from a "r|g|b" string, dropping alpha, and maps a float onto a red,
 * green, blue, yellow gradient.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ColorExtensions {
  public static string ConvertFromColorToString(this Color color) {
    return string.Format("{0}|{1}|{2}", color.r, color.g, color.b);
  }

  public static Color ConvertFromStringToColor(this string colorString) {
    var unpackedColor = colorString.Split('|');
    return new Color(
      float.Parse(unpackedColor[0]),
      float.Parse(unpackedColor[1]),
      float.Parse(unpackedColor[2])
    );
  }

  public static Color ProjectFloatToColors(this float value) {
    var colors = new List<Color>{Color.red, Color.green, Color.blue, Color.yellow};
    var colorCount = colors.Count;
    var segment = 1.0f / (colorCount - 1);
    var index = colorCount - 1;
    
    // The value is expected in 0..1. For 0.5: segment is 1/3, firstIndex is floor(1.5) = 1 and
    // secondIndex is 2. The ratio is (0.5 % 1/3) / (1/3) = 0.5, which gives the midpoint between
    // green and blue.
    var firstIndex = Mathf.FloorToInt(value * index);
    var secondIndex = Mathf.Min(firstIndex + 1, index);

    var firstColor = colors[firstIndex];
    var secondColor = colors[secondIndex];
    var ratio = (value % segment) / segment;

    return Color.Lerp(firstColor, secondColor, ratio);
  }
}
