/*
 * Backs a theme color picker, keeping the current color as hue, saturation, value and alpha
 * doubles in 0..1, with 0..255 integer views for sliders. Every component setter runs UpdateColor,
 * which moves the pick circle on the hue wheel and writes the color into the app's theme under
 * ColorBeingPicked when one is set. It then raises change notifications for every color property.
 * The Color property converts between RGB and these HSV fields through ColorUtils.
 */
using BB2Replayer.Utils;
using System;
using System.ComponentModel;
using System.Windows;


namespace BB2Replayer.ViewModel.ThemeEditor
{
  public class ThemeEditorViewModel : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;
    public void OnPropertyChanged(string name)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    public App App { get; set; } = Application.Current as App;

    private double h = 0.5;
    private double s = 0.5;
    private double v = 1.0;
    private double a = 1;

    public double H
    {
      get { return h; }
      set
      {
        h = value;
        UpdateColor();
      }
    }

    /// <summary>
    /// The integer views scale by 255: setting IntH to 128 gives H ≈ 0.502, and reading H = 0.5
    /// back gives 127 because the cast truncates.
    /// </summary>
    public int HsvMultiplier { get; } = 255;

    public double S
    {
      get { return s; }
      set
      {
        s = value;
        UpdateColor();
      }
    }

    public double V
    {
      get { return v; }
      set
      {
        v = value;
        UpdateColor();
      }
    }

    public double A
    {
      get { return a; }
      set
      {
        a = value;
        UpdateColor();
      }
    }

    public int IntH
    {
      get { return (int)(H * HsvMultiplier); }
      set { H = (double)value / HsvMultiplier; UpdateColor(); }
    }

    public int IntS
    {
      get { return (int)(S * HsvMultiplier); }
      set { S = (double)value / HsvMultiplier; UpdateColor(); }
    }

    public int IntV
    {
      get { return (int)(V * HsvMultiplier); }
      set { V = (double)value / HsvMultiplier; UpdateColor(); }
    }

    public int IntA
    {
      get { return (int)(A * HsvMultiplier); }
      set { A = (double)value / HsvMultiplier; UpdateColor(); }
    }

    string colorBeingPicked = "";

    public string ThemeBeingEdited { get; set; } = "";
    public string ColorBeingPicked
    {
      get { return colorBeingPicked; }
      set
      {
        colorBeingPicked = value;
        OnPropertyChanged("ColorBeingPicked");
      }
    }

    public System.Windows.Media.Color Color
    {
      // Computed on each read from the four fields, so it always matches H, S, V and A.
      get { return ColorUtils.HsvToRgb(H, S, V, A); }
      set
      {
        // H, S and V are assigned one at a time, and each assignment runs UpdateColor.
        ColorUtils.HsvColor hsv = ColorUtils.RgbToHsv(value);
        H = hsv.H;
        S = hsv.S;
        V = hsv.V;
        // The color's alpha byte goes through IntA, so 128 becomes A ≈ 0.502.
        IntA = value.A;
      }
    }

    public System.Windows.Media.Brush Brush
    {
      // A new brush is built on every read; UpdateColor raises "Brush" so bindings fetch a fresh
      // one.
      get { return new System.Windows.Media.SolidColorBrush(ColorUtils.HsvToRgb(h, s, v, a)); }
    }

    public int WheelSize { get; set; } = 300;
    double wheelPickCircleX = 50;
    double wheelPickCircleY = 250;
    double wheelPickCircleSize = 10;
    private void UpdateColor()
    {
      // Hue is the angle around the wheel and saturation the distance from its center. For
      // WheelSize 300, H=0.5 and S=0.5: the angle is π and the distance 75, so X = -75+150-5 = 70
      // and Y = 300-(0+150)-5 = 145.
      double angle = H * Math.PI * 2;
      double distance = S * WheelSize * 0.5;
      Point center = new Point(0.5 * WheelSize, 0.5 * WheelSize);

      WheelPickCircleX = Math.Cos(angle) * distance + center.X - WheelPickCircleSize * 0.5;
      // Y is subtracted from WheelSize because screen y grows downward, and half the circle's size
      // is subtracted so its center lands on the point.
      WheelPickCircleY = WheelSize - ((Math.Sin(angle) * distance) + center.Y) - WheelPickCircleSize * 0.5;

      // Writes to the theme only while a color name is being picked; with an empty name, only the
      // view updates.
      if (!string.IsNullOrWhiteSpace(ColorBeingPicked))
      {
        // Stored as the Color's ToString text under the picked name, replacing any earlier entry
        // for that key.
        App.Settings.Theme.Colors[ColorBeingPicked] = Color.ToString();
        App.Settings.Theme.NotifyChanged(true);
      }

      OnPropertyChanged("Brush");
      OnPropertyChanged("Color");
      OnPropertyChanged("H");
      OnPropertyChanged("S");
      OnPropertyChanged("V");
      OnPropertyChanged("A");
      OnPropertyChanged("IntH");
      OnPropertyChanged("IntS");
      OnPropertyChanged("IntV");
      OnPropertyChanged("IntA");
    }
    public double WheelPickCircleX
    {
      get { return wheelPickCircleX; }
      set
      {
        wheelPickCircleX = value;
        OnPropertyChanged("WheelPickCircleX");
      }
    }
    public double WheelPickCircleY
    {
      get { return wheelPickCircleY; }
      set
      {
        wheelPickCircleY = value;
        OnPropertyChanged("WheelPickCircleY");
      }
    }

    public double WheelPickCircleSize
    {
      get { return wheelPickCircleSize; }
      set
      {
        wheelPickCircleSize = value;
        OnPropertyChanged("WheelPickCircleSize");
      }
    }
  }
}
