/*
 * Enumerates twenty-six blend modes with implicit integer values in declaration order, Normal as 0
 * through Luminosity as 25; obsolete-use warning 0618 is suppressed.
 */
using UnityEngine;

#pragma warning disable 0618

namespace BlendModeShader2D
{
  public enum BlendMode
  {
    Normal,
    Darken,
    Multiply,
    ColorBurn,
    LinearBurn,
    DarkerColor,
    Lighten,
    Screen,
    ColorDodge,
    LinearDodge,
    LighterColor,
    Overlay,
    SoftLight,
    HardLight,
    VividLight,
    LinearLight,
    PinLight,
    HardMix,
    Difference,
    Exclusion,
    Subtract,
    Divide,
    Hue,
    Saturation,
    Color,
    Luminosity
  }
}
