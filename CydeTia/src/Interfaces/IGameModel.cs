using CydeTia.Graphics.ThreeDimensional.Models;

namespace CydeTia.Interfaces
{
    /// <summary>
    /// An animated object drawn with a GameModel, which after-images copy.
    /// </summary>
    public interface IGameModel : IAnimated
    {
        GameModel GetGameModel();
        bool IsVisibleOnScreen();
    }
}
