/*
 * Tracks one key's raw state and derives edge states from the current and previous frame's
 * ButtonState. On the frames where an edge occurs, it raises the SKeyboard.KeyPressed and
 * KeyReleased callbacks. MapToButtonWrapper copies the result into a ButtonWrapper, which can be
 * held as released until the key is physically let go.
 */
using Microsoft.Xna.Framework.Input;
using CydeTia.Gameplay.Input.Keyboards;

namespace CydeTia.Gameplay.Input
{
    public class KeyWrapper
    {
        #region Properties

        public SKeys Key;
        public ButtonState State;
        public ButtonWrapperState WrapperState = ButtonWrapperState.Released;

        #endregion

        #region Constructors

        public KeyWrapper(SKeys key)
        {
            Key = key;
            State = ButtonState.Released;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Transitions: released to released is Released, released to pressed is JustPressed and
        /// fires KeyPressed, pressed to pressed is Pressed, and pressed to released is JustReleased
        /// and fires KeyReleased.
        /// </summary>
        public void Update(ButtonState current, ButtonState last)
        {
            State = current;
            if (last == ButtonState.Released)
            {
                if(current == ButtonState.Released)
                {
                    WrapperState = ButtonWrapperState.Released;    
                }
                else
                {
                    WrapperState = ButtonWrapperState.JustPressed;

                    // The delegate is copied to a local first, so the null check and the call use
                    // the same value.
                    var cb = SKeyboard.KeyPressed;
                    if (cb != null) { cb(Key); }
                }
            }
            else
            {
                if (current == ButtonState.Pressed)
                {
                    WrapperState = ButtonWrapperState.Pressed;
                }
                else
                {
                    WrapperState = ButtonWrapperState.JustReleased;

                    var cb = SKeyboard.KeyReleased;
                    if (cb != null) { cb(Key); }
                }
            }
        }

        public void MapToButtonWrapper(ButtonWrapper button)
        {
            // While IgnoreTillRelease is set, the button reads as fully released. The flag clears
            // on the first update where the key is released, and that release is not reported as
            // JustReleased.
            if (button.IgnoreTillRelease)
            {
                button.Current = ButtonState.Released;
                button.State = ButtonWrapperState.Released;
                button.JustPressed = 0;
                button.JustReleased = 0;
                
                if (State == ButtonState.Released)
                {
                    button.IgnoreTillRelease = false;    
                }                
            }
            else
            {
                button.Current = State;
                // Edge states are exposed as 1/0 bytes; they are 1 only on the single update where
                // the edge occurs.
                button.JustPressed = WrapperState == ButtonWrapperState.JustPressed ? (byte)1 : (byte)0;
                button.JustReleased = WrapperState == ButtonWrapperState.JustReleased ? (byte)1 : (byte)0;
                button.State = WrapperState;
            }
        }

        public float ToFloat()
        {
            return State == ButtonState.Pressed ? 1 : 0;
        }

        #endregion
    }
}
