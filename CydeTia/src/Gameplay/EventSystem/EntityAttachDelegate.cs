using CydeTia.Gameplay.Entities;

namespace CydeTia.Gameplay.EventSystem
{
    /// <summary>
    /// Owner, the name of the owner's attach node, and the entity attached to it.
    /// </summary>
    public delegate void EntityAttachDelegate(Entity owner, string nodeName, Entity attached);
}
