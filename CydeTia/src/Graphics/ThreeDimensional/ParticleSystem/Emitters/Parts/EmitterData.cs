/*
 * Reads an emitter definition from compiled content: a ray, a scale and a list of type names,
 * which the stream must store in that order.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts
{
    public class EmitterData
    {
        public Ray EmitterRay;
        public float Scale;
        public List<string> Types;
        public EmitterData(ContentReader input)
        {
            EmitterRay = input.ReadObject<Ray>();
            Scale = input.ReadSingle();
            Types = input.ReadObject<List<string>>();
        }
    }
}
