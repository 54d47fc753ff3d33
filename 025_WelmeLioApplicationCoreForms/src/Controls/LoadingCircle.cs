/*
 * Draws the spinner in OnPaint from its shape fields while a WinForms Timer advances the leading
 * spoke and requests a repaint. The setters clamp their values and invalidate, so changes show on
 * the next paint. The timer runs only while Active is true.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WelmeLio.ApplicationCore.Forms.Controls;

/// <summary>
/// A busy spinner: spokes between the inner and outer radius, the leading spoke in Color and the
/// ones behind it fading, turned one spoke every RotationSpeed milliseconds while Active.
/// </summary>
public class LoadingCircle : Control {
  public enum StylePresets {
    MacOSX,
    Firefox,
    IE7,
    Custom
  }

  readonly Timer _timRotate = new Timer();
  Color _clrSpoke = Color.DarkGray;
  int _nInnerRadius = 8;
  int _nOuterRadius = 10;
  int _nSpokes = 10;
  int _nThickness = 4;
  /// <summary>
  /// Index of the solid spoke. Every path that changes the spoke count reduces it modulo the new
  /// count, keeping it in range.
  /// </summary>
  int _nProgress;
  bool _bActive;
  StylePresets _stylePreset = StylePresets.Custom;

  public LoadingCircle() {
    // Double buffering with all painting in WM_PAINT avoids flicker on each tick, and ResizeRedraw
    // keeps the spinner centred after a resize.
    SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint, true);
    _timRotate.Interval = 100;
    _timRotate.Tick += (sender, e) => {
      // With 10 spokes the index runs 0 to 9 and then wraps back to 0.
      _nProgress = (_nProgress + 1) % _nSpokes;
      Invalidate();
    };
  }

  public bool Active {
    get { return _bActive; }
    set {
      _bActive = value;
      _timRotate.Enabled = value;
      Invalidate();
    }
  }

  public Color Color {
    get { return _clrSpoke; }
    set { _clrSpoke = value; Invalidate(); }
  }

  public int InnerCircleRadius {
    get { return _nInnerRadius; }
    set { _nInnerRadius = Math.Max(0, value); Invalidate(); }
  }

  public int OuterCircleRadius {
    get { return _nOuterRadius; }
    set { _nOuterRadius = Math.Max(0, value); Invalidate(); }
  }

  public int NumberSpoke {
    get { return _nSpokes; }
    // At least one spoke is kept, so the modulo and divisions by the spoke count never divide by
    // zero.
    set { _nSpokes = Math.Max(1, value); _nProgress %= _nSpokes; Invalidate(); }
  }

  /// <summary>
  /// Milliseconds per step.
  /// </summary>
  public int RotationSpeed {
    get { return _timRotate.Interval; }
    // The interval is kept at 1 ms or more, since a Timer rejects intervals below 1.
    set { _timRotate.Interval = Math.Max(1, value); }
  }

  public int SpokeThickness {
    get { return _nThickness; }
    set { _nThickness = Math.Max(1, value); Invalidate(); }
  }

  /// <summary>
  /// Sets the radii, spokes and thickness of a known look; Custom keeps the current values.
  /// </summary>
  [DefaultValue(StylePresets.Custom)]
  public StylePresets StylePreset {
    get { return _stylePreset; }
    set {
      _stylePreset = value;
      switch (value) {
        // Presets write the fields directly rather than through the clamping setters; their values
        // are already in range.
        case StylePresets.MacOSX: SetShape(5, 11, 12, 2); break;
        case StylePresets.Firefox: SetShape(6, 7, 9, 4); break;
        case StylePresets.IE7: SetShape(8, 9, 24, 4); break;
      }
    }
  }

  void SetShape(int nInner, int nOuter, int nSpokes, int nThickness) {
    _nInnerRadius = nInner;
    _nOuterRadius = nOuter;
    _nSpokes = nSpokes;
    _nThickness = nThickness;
    _nProgress %= _nSpokes;
    Invalidate();
  }

  protected override void OnPaint(PaintEventArgs e) {
    base.OnPaint(e);
    // While inactive, nothing is drawn beyond what the base paint produces.
    if (!_bActive) {
      return;
    }

    e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
    PointF ptCentre = new PointF(Width / 2F, Height / 2F);
    for (int n = 0; n < _nSpokes; n++) {
      // The spoke at _nProgress is drawn solid; each one behind it is fainter.
      int nBehind = (_nProgress - n + _nSpokes) % _nSpokes;
      // For example, with 10 spokes and progress 3: spoke 3 has nBehind 0 and alpha 255, spoke 2
      // has 1 and alpha 235, and spoke 4 has 9 and alpha 75.
      int nAlpha = 255 - (nBehind * 200 / _nSpokes);
      // Spoke n sits at angle 2πn divided by the spoke count. Because screen y grows downward, the
      // angles run clockwise.
      double dAngle = 2 * Math.PI * n / _nSpokes;
      PointF ptInner = new PointF(ptCentre.X + (float)(Math.Cos(dAngle) * _nInnerRadius), ptCentre.Y + (float)(Math.Sin(dAngle) * _nInnerRadius));
      PointF ptOuter = new PointF(ptCentre.X + (float)(Math.Cos(dAngle) * _nOuterRadius), ptCentre.Y + (float)(Math.Sin(dAngle) * _nOuterRadius));
      using (Pen penSpoke = new Pen(Color.FromArgb(nAlpha, _clrSpoke), _nThickness)) {
        penSpoke.StartCap = LineCap.Round;
        penSpoke.EndCap = LineCap.Round;
        e.Graphics.DrawLine(penSpoke, ptInner, ptOuter);
      }
    }
  }

  protected override void Dispose(bool disposing) {
    if (disposing) {
      // The timer is disposed only on explicit disposal, not from a finalizer.
      _timRotate.Dispose();
    }
    base.Dispose(disposing);
  }
}
