/*
 * Wraps an existing effect so its parameters can also be looked up by name in a dictionary, and
 * declares a small holder for a buffer position, a count and a set flag.
 */
namespace CydeTia.Graphics
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    #region Using Statements
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Content;
    #endregion

    public class SmartEffect : Effect
    {
        public Dictionary<string, EffectParameter> Parameters;

        public SmartEffect(Effect effect)
            : base(effect)
        {
            Parameters = new Dictionary<string, EffectParameter>(base.Parameters.Count);
            foreach (EffectParameter param in base.Parameters)
            {
                // Keyed by parameter name; Dictionary.Add throws if a name occurs twice.
                Parameters.Add(param.Name, base.Parameters[param.Name]);
            }
        }
    }

    public class BufferData
    {
        public int Position;
        public int Count;
        public bool HasBeenSet;

        public BufferData()
        {
        }
    }
}
