/*
 * Holds a color as hue in degrees, saturation, lightness and alpha, and converts it to and from
 * Unity's RGBA Color with the usual HSL formulas. The Color constructor and both implicit
 * operators delegate to FromRGBA and ToRGBA, so an HSLColor and a Color can be assigned to each
 * other directly. Alpha passes through both conversions unchanged.
 */
using UnityEngine;

public struct HSLColor {
    /// <summary>
    /// FromRGBA yields hue in [0, 360); ToRGBA accepts any hue because Value wraps it.
    /// </summary>
    public float h;
    public float s;
    public float l;
    public float a;

    public HSLColor(float h, float s, float l, float a) {
        this.h = h;
        this.s = s;
        this.l = l;
        this.a = a;
    }

    public HSLColor(float h, float s, float l) {
        this.h = h;
        this.s = s;
        this.l = l;
        this.a = 1f;
    }

    public HSLColor(Color c) {
        HSLColor temp = FromRGBA(c);
        h = temp.h;
        s = temp.s;
        l = temp.l;
        a = temp.a;
    }

    //
    // Summary:
    //     <para>Convert from Color (RGBA) to HSL color.</para>
    //
    // Parameters:
    //   c:
    //     Color to convert to HSL.
    //
    // Returns:
    //     Converted RGB color to HSL.
    public static HSLColor FromRGBA(Color c) {
        float h;
        float s;
        float l;
        float a = c.a;
        float num = Mathf.Min(Mathf.Min(c.r, c.g), c.b);
        float num2 = Mathf.Max(Mathf.Max(c.r, c.g), c.b);
        // Lightness is the midpoint of the largest and smallest channel.
        l = (num + num2) / 2f;
        // When the largest and smallest channels are equal the color is a gray, so hue and
        // saturation are both zero.
        if (num == num2) {
            s = 0f;
            h = 0f;
        } else {
            float num3 = num2 - num;
            // For pure red (1,0,0): min 0, max 1, l 0.5, so s = 1 / (1 + 0) = 1.
            s = (l <= 0.5f) ? (num3 / (num2 + num)) : (num3 / (2f - (num2 + num)));
            h = 0f;
            // The hue sector comes from the dominant channel: red gives (g-b)/delta, green adds 2
            // and blue adds 4. Multiplying by 60 and applying Repeat brings negatives into [0,
            // 360). For (1, 0, 0.5): h = -0.5, which gives -30 and then 330.
            if (c.r == num2) {
                h = (c.g - c.b) / num3;
            } else if (c.g == num2) {
                h = 2f + (c.b - c.r) / num3;
            } else if (c.b == num2) {
                h = 4f + (c.r - c.g) / num3;
            }
            h = Mathf.Repeat(h * 60f, 360f);
        }
        return new HSLColor(h, s, l, a);
    }

    //
    // Summary:
    //     <para>Returns an RGBA color based on this HSL color value.</para>
    public Color ToRGBA() {
        float r;
        float g;
        float b;
        float a = this.a;
        float num5;
        // num is the largest channel and num5 the smallest, inverting the l and s formulas above.
        // For l 0.5 and s 1, num is 1 and num5 is 0.
        float num = (l <= 0.5f) ? (l * (1f + s)) : (l + s - l * s);
        num5 = 2f * l - num;
        if (s == 0f) {
            float num2 = l;
            b = num2;
            g = num2;
            r = num2;
        } else {
            // Each channel samples the same ramp at a hue shifted by 120 degrees. With h 0: r =
            // Value(0, 1, 120) = 1, g = Value(0, 1, 0) = 0, and b reads hue 240 (wrapped from
            // -120), giving 0, which is pure red.
            r = Value(num5, num, h + 120f);
            g = Value(num5, num, h);
            b = Value(num5, num, h - 120f);
        }
        return new Color(r, g, b, a);
    }

    /// <summary>
    /// Piecewise ramp over the wrapped hue: it rises from n1 to n2 over [0, 60), holds n2 until
    /// 180, falls back to n1 over [180, 240), and stays at n1 after that.
    /// </summary>
    private static float Value(float n1, float n2, float hue) {
        hue = Mathf.Repeat(hue, 360f);
        if (hue < 60f) {
            return n1 + (n2 - n1) * hue / 60f;
        }
        if (hue < 180f) {
            return n2;
        }
        if (hue < 240f) {
            return n1 + (n2 - n1) * (240f - hue) / 60f;
        }
        return n1;
    }

    //
    // Summary:
    //     <para>Conversion from Color to HSLColor.</para>
    //
    // Parameters:
    //   src:
    //     Source color to convert.
    public static implicit operator HSLColor(Color src) {
        return HSLColor.FromRGBA(src);
    }

    //
    // Summary:
    //     <para>Conversion from HSLColor to Color.</para>
    //
    // Parameters:
    //   src:
    //     Source color to convert.
    public static implicit operator Color(HSLColor src) {
        return src.ToRGBA();
    }
}
