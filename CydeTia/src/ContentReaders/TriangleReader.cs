/*
 * Lets the XNA content pipeline load Triangle assets by passing the ContentReader to a Triangle
 * constructor.
 */
#region using


using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

using CydeTia.Gameplay;
using CydeTia.GUI;
using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;

#endregion

namespace CydeTia.ContentReaders
{
  public class TriangleReader : ContentTypeReader<Triangle>
  {
    protected override Triangle Read(ContentReader input, Triangle existingInstance)
    {
      // The existingInstance argument is ignored, so every call builds a new Triangle from the
      // reader.
      return new Triangle(input);
    }
  }
}
