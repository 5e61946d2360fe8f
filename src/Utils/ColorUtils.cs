/*
 * Converts between WPF RGB colors and HSV, with hue, saturation and value all scaled to 0..1
 * instead of degrees or percentages. HsvColor holds the three components and raises
 * PropertyChanged whenever one is set. RgbToHsv finds hue from whichever channel is largest, and
 * the HsvToRgb overloads reverse this by choosing one of six hue sectors, defaulting alpha to
 * full.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace BB2Replayer.Utils
{
  public static class ColorUtils
  {
    public class HsvColor : INotifyPropertyChanged
    {
      private double h;
      private double s;
      private double v;
      public event PropertyChangedEventHandler PropertyChanged;
      public void OnPropertyChanged(string name)
      {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
      }

      public double H
      {
        get { return h; }
        set { h = value; OnPropertyChanged("H"); }
      }

      public double S
      {
        get { return s; }
        set { s = value; OnPropertyChanged("S"); }
      }

      public double V
      {
        get { return v; }
        set { v = value; OnPropertyChanged("V"); }
      }

      override public string ToString()
      {
        return String.Format("[{0:0.00},{1:0.00},{2:0.00}]", H, S, V);
      }
    }

    public static HsvColor RgbToHsv(this Color rgb)
    {
      double r = rgb.R / 255.0;
      double g = rgb.G / 255.0;
      double b = rgb.B / 255.0;
      double max = Math.Max(Math.Max(r, g), b);
      double min = Math.Min(Math.Min(r, g), b);

      HsvColor hsv = new HsvColor { H = 0, S = 0, V = max };

      double d = max - min;

      // Black has max 0, so saturation is set to 0 rather than dividing by zero.
      hsv.S = max == 0 ? 0 : d / max;

      // Greys have equal channels and no defined hue, so hue stays 0.
      if (max == min)
      {
        hsv.H = 0;
      }
      else
      {
        if (r == max)
        {
          // Adding 6 when g < b keeps the red-sector hue non-negative; for r=1, g=0, b=0.5: d=1,
          // (0-0.5)/1+6 = 5.5, and after dividing by 6 hue ≈ 0.917.
          hsv.H = (g - b) / d + (g < b ? 6 : 0);
        }
        else if(g == max)
        {
          hsv.H = (b - r) / d + 2;
        }
        else if(b == max)
        {
          hsv.H = (r - g) / d + 4;
        }
        else
        {
          throw new Exception("RgbToHsv - Well that didn't work now did it");
        }
        // The sector value above lies in 0..6, so dividing by 6 brings hue back into 0..1.
        hsv.H /= 6;
      }

      return hsv;
    }

    public static Color HsvToRgb(double h, double s, double v, double a)
    {
      // i is the hue sector and f the position inside it; for h=0.5, i=3 and f=0, so case 3 gives
      // r=p, g=q=v, b=v, a cyan.
      var i = Math.Floor(h * 6);
      var f = h * 6 - i;
      var p = v * (1 - s);
      var q = v * (1 - f * s);
      var t = v * (1 - (1 - f) * s);

      // The modulo makes h=1.0 (i=6) wrap to sector 0, the same red as h=0.
      var mod = ((byte)i) % 6;
      double r = 0,
             g = 0,
             b = 0;
      switch (mod)
      {
        case 0: r = v; g = t; b = p; break;
        case 1: r = q; g = v; b = p; break;
        case 2: r = p; g = v; b = t; break;
        case 3: r = p; g = q; b = v; break;
        case 4: r = t; g = p; b = v; break;
        case 5: r = v; g = p; b = q; break;
        default: throw new Exception("Unexpected result in HSV to RGB conversion");
      }

      // Each channel is scaled by 255 and truncated, so 0.999 becomes 254; alpha is expected in
      // 0..1 like the others.
      return new Color { R = (byte)(r * 255), G = (byte)(g * 255), B = (byte)(b * 255), A = (byte)(a*255) };
    }

    public static Color HsvToRgb(double h, double s, double v)
    {
      return HsvToRgb(h, s, v, 1.0);
    }

    public static Color HsvToRgb(this HsvColor hsv)
    {
      return HsvToRgb(hsv.H, hsv.S, hsv.V, 1.0);
    }

    public static string HsvToRgbHex(HsvColor hsv)
    {
      // Formats the color with Color.ToString, and the alpha is always full here.
      return HsvToRgb(hsv).ToString();
    }
  }
}
