/*
 * Content pipeline reader that builds each GameModel by handing the ContentReader to its
 * constructor, ignoring any existing instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using CydeTia.Graphics.ThreeDimensional.Models;

namespace CydeTia.ContentReaders
{
    public class GameModelReader : ContentTypeReader<GameModel>
    {
        protected override GameModel Read(ContentReader input, GameModel existingInstance)
        {
            return new GameModel(input);
        }
    }
}
