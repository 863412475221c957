using System.Collections.Generic;

using Microsoft.Xna.Framework.Input;

using CydeTia.Gameplay.Input.Keyboards;
using CydeTia.Util;

using Xunit;

namespace CydeTia.Tests.Gameplay
{
    public class SKeysTests
    {
        /// <summary>
        /// SKeyboard polls the XNA keys whose value is an SKeys value and casts them over, so
        /// every SKeys member but the five mouse buttons must be an XNA key of the same meaning.
        /// </summary>
        [Fact]
        public void EveryKeyButTheMouseButtonsIsPolledAsItsXnaKey()
        {
            List<int> values = SEnum.GetValuesAsIntList(typeof(SKeys));
            int polled = 0;
            foreach (Keys key in SEnum.GetValues(typeof(Keys)))
            {
                if (values.Contains((int)key))
                {
                    polled++;
                }
            }

            Assert.Equal(values.Count - 5, polled);
            Assert.Equal(Keys.Enter, (Keys)SKeys.Entr);
            Assert.Equal(Keys.LeftShift, (Keys)SKeys.LShft);
            Assert.Equal(Keys.OemTilde, (Keys)SKeys.Tilde);
        }
    }
}
