/*
 * Sets only a graphic's alpha, keeping its colour.
 */
using UnityEngine.UI;

public static class Globals
{
    public static void SetAlpha(this Graphic graphic, float alpha) {
        var color = graphic.color;
        color.a = alpha;
        graphic.color = color;
    }
}
