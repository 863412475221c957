/*
 * Holds the settings for one workshop enumeration query. These are the query type, where to start,
 * how many results at most, the tags to match, a repeat count and whether an empty result is
 * searched again.
 */
using CommunityExpressNS.UserGeneratedContent;
namespace CydeTia.Gameplay.Managers
{
	public class WSEnum
	{
		public uint StartIndex;

		public EWorkshopEnumerationType EnumType;

		public uint MaxTotal;

		public string[] Tags;

		public int RepeatCount;

		public bool RepeatSearchOnZero = true;

		public WSEnum()
		{
			EnumType = EWorkshopEnumerationType.Recent;
			// By default the search returns recent items with no result limit and no tags.
			MaxTotal = uint.MaxValue;
			Tags = new string[0];
			StartIndex = 0u;
		}

		public WSEnum(EWorkshopEnumerationType type, uint maxTotal, params string[] tags)
		{
			EnumType = type;
			MaxTotal = maxTotal;
			Tags = tags;
			StartIndex = 0u;
		}
	}
}
