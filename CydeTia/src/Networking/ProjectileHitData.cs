/*
 * Collects the UIDs of hit entities and their relative hit positions in two lists. The constructor
 * creates both lists empty, so callers can add to them straight away.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Projectiles;
using CydeTia.Util;

namespace CydeTia.Networking
{
    public class ProjectileHitData
    {
        public List<ushort> HitEntityUIDs;
        public List<Vector2> RelativeHitPositions;
        
        public ProjectileHitData()
        {
            HitEntityUIDs = new List<ushort>();
            RelativeHitPositions = new List<Vector2>();
        }
    }
}
