/*
 * Names four color solo choices, None through Blue, valued 0 to 3.
 */
using UnityEngine;

#pragma warning disable 0618

namespace BlendModeShader2D
{
  public enum ColorSoloMode
  {
    None,
    Red,
    Green,
    Blue
  }
}
