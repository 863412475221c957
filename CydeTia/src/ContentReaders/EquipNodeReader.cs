/*
 * Deserializes an EquipNode from XNA content by passing the reader to EquipNode's own constructor.
 */
using Microsoft.Xna.Framework.Content;
using CydeTia.Gameplay.Items.Equip;

namespace CydeTia.ContentReaders
{
    public class EquipNodeReader : ContentTypeReader<EquipNode>
    {
        protected override EquipNode Read(ContentReader input, EquipNode existingInstance)
        {
            return new EquipNode(input);
        }
    }
}
