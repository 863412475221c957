/*
 * Binds a list of emitters to one emitter node. UpdateNodeDataOnly copies the node ray's position
 * and direction onto every emitter in the list and changes nothing else about them.
 */
using System.Collections.Generic;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Parts;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Pump;
using CydeTia.Gameplay;

namespace CydeTia.Graphics.ThreeDimensional.ParticleSystem.Emitters.Attached
{
    public class AttachedEmitter
    {
        public EmitterNode Node;
        public List<Emitter> Emitters;

        public AttachedEmitter(EmitterNode emitterNode)
        {
            Node = emitterNode;
            // Starts with room for one emitter, but the list grows as more are added.
            Emitters = new List<Emitter>(1);
        }

        public void UpdateNodeDataOnly()
        {
            for (int a = 0; a < Emitters.Count; a++)
            {
                Emitters[a].Position = Node.Ray.Position;
                Emitters[a].Direction = Node.Ray.Direction;
            }
        }
    }
}
