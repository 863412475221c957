/*
 * Holds one saved ship loadout: a hull, its equipment and its primary and secondary ability slots
 * with their button bytes. It moves that loadout between a binary stream, a live PlayerShip and
 * the hangar purchase and workshop UI. A loadout is built from a BinaryReader, where legacy names
 * are resolved to IDs through HullManager tables, or from a PlayerShip's equip and ability nodes.
 * WriteData emits exactly the layout the reader constructor consumes, and Clone reuses that round
 * trip through a static stream. The apply methods push the stored IDs back onto ships, and the
 * rest price, unlock or publish the loadout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommunityExpressNS.UserGeneratedContent;
using Microsoft.Xna.Framework;
using CydeTia.Gameplay.Abilities;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Input;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.Managers;
using CydeTia.Gameplay.Missions;
using CydeTia.GameStateManagement;
using CydeTia.GameStateManagement.Screens.UIScreens;
using CydeTia.GameStateManagement.Screens.UIScreens.HangerScreens;
using CydeTia.GUI;
using CydeTia.GUI.Controls;
using CydeTia.Gameplay.Entities.Ships.PlayerShips;
using CydeTia.Graphics.PostProcessing;
using CydeTia.Util;
using CydeTia.Util.DataStructures;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Audio;
using CydeTia.Gameplay.Entities.Ships;

namespace CydeTia.Graphics.ThreeDimensional.Models.Hulls
{
	/// <summary>
	/// Each group of arrays below is index-aligned. The legacy-name, ID and button arrays of one
	/// group are always filled together, so index i in one names the same entry in the others.
	/// </summary>
	public class HullTemplateData
	{
		public string TemplateName;
		public string LegacyName;
		public ushort ID;
		public string[] EquipmentLegacyNames;
		public ushort[] EquipmentIDs;

		public string[] PrimaryAbilityLegacyNames;
		public ushort[] PrimaryAbilityIDs;
		public byte[] PrimaryAbilityButtons;
		public string[] SecondaryAbilityLegacyNames;
		public ushort[] SecondaryAbilityIDs;
		public byte[] SecondaryAbilityButtons;

		/// <summary>
		/// Reads the layout written by WriteData. That is the hull legacy name, then three
		/// byte-prefixed lists: equipment names, then primary (name, button) pairs, then secondary
		/// (name, button) pairs.
		/// </summary>
		public HullTemplateData( string templateName, BinaryReader reader )
		{
			TemplateName = templateName;
			LegacyName = reader.ReadString();
			// Unlike equipment and ability names, the hull name is looked up without a ContainsKey
			// check.
			ID = HullManager.HullLegacyToID[ LegacyName ];

			var legacyNames = new List<string>();
			// The count is a single byte, so a list holds at most 255 entries.
			byte length = reader.ReadByte();
			var ids = new List<ushort>();
			string name;
			
			for ( int i = 0; i < length; i++ )
			{
				name = reader.ReadString();
				// Unknown equipment names are dropped, but their string has already been read, so
				// the stream stays aligned for the next entry.
				if ( HullManager.EquipLegacyToID.ContainsKey( name ) )
				{
					legacyNames.Add( name );
					ids.Add( HullManager.EquipLegacyToID[ name ] );
				}
			}

			EquipmentLegacyNames = legacyNames.ToArray();
			EquipmentIDs = ids.ToArray();

			length = reader.ReadByte();
			var abLegacyNames = new List<string>();
			var abIDs = new List<ushort>();
			var abButtons = new List<byte>();

			for ( int i = 0; i < length; i++ )
			{
				name = reader.ReadString();
				// The button byte is read before the name check so that a skipped ability still
				// consumes its whole pair.
				byte button = reader.ReadByte();
				if ( HullManager.AbilityLegacyToID.ContainsKey( name ) )
				{
					abLegacyNames.Add( name );
					abIDs.Add( HullManager.AbilityLegacyToID[ name ] );
					abButtons.Add( button );
				}
			}

			PrimaryAbilityLegacyNames = abLegacyNames.ToArray();
			PrimaryAbilityIDs = abIDs.ToArray();
			PrimaryAbilityButtons = abButtons.ToArray();

			length = reader.ReadByte();
			var abLegacyNames2 = new List<string>();
			var abIDs2 = new List<ushort>();
			var abButtons2 = new List<byte>();

			for ( int i = 0; i < length; i++ )
			{
				name = reader.ReadString();
				byte button = reader.ReadByte();
				if ( HullManager.AbilityLegacyToID.ContainsKey( name ) )
				{
					abLegacyNames2.Add( name );
					abIDs2.Add( HullManager.AbilityLegacyToID[ name ] );
					abButtons2.Add( button );
				}
			}

			SecondaryAbilityLegacyNames = abLegacyNames2.ToArray();
			SecondaryAbilityIDs = abIDs2.ToArray();
			SecondaryAbilityButtons = abButtons2.ToArray();
		}

		/// <summary>
		/// Snapshots the ship's current loadout. Equipment is taken from every equip node in node
		/// order, with duplicates kept, and abilities from occupied slots only.
		/// </summary>
		public HullTemplateData( String templateName, PlayerShip pShip )
		{
			TemplateName = templateName;
			LegacyName = pShip.Hull.LegacyName;
			ID = pShip.Hull.ID;
			var legacyNames = new List<string>();
			var ids = new List<ushort>();
			Equipment equipment;

			for ( int i = 0; i < pShip.Hull.EquipNodes.Length; i++ )
			{
				for ( int j = 0; j < pShip.Hull.EquipNodes[ i ].EquippedObjectIDs.Count; j++ )
				{
					// Each equipped object ID is mapped back to its Equipment so the legacy name
					// and ID stored here come from the same record.
					equipment = EquipmentManager.EquipmentByID[ pShip.Hull.EquipNodes[ i ].EquippedObjectIDs[ j ] ];
					legacyNames.Add( equipment.LegacyName );
					ids.Add( equipment.ID );
				}
			}
			
			EquipmentLegacyNames = legacyNames.ToArray();
			EquipmentIDs = ids.ToArray();

			var abLegacyNames = new List<string>();
			var abIDs = new List<ushort>();
			var abButtons = new List<byte>();

			for ( int i = 0; i < pShip.PrimaryAbilityNodes.Length; i++ )
			{
				// Empty ability slots are skipped, so array positions do not match node positions
				// on the ship.
				if ( pShip.PrimaryAbilityNodes[ i ].Ability != null )
				{
					abLegacyNames.Add( AbilityManager.Abilities[ pShip.PrimaryAbilityNodes[ i ].Ability.ID ].LegacyName );
					abIDs.Add( pShip.PrimaryAbilityNodes[ i ].Ability.ID );
					// The button type is stored as a byte; ApplyDataToPlayerShip casts it back to
					// ButtonType.
					abButtons.Add( ( byte )pShip.PrimaryAbilityNodes[ i ].Button.Type );
				}
			}

			PrimaryAbilityLegacyNames = abLegacyNames.ToArray();
			PrimaryAbilityIDs = abIDs.ToArray();
			PrimaryAbilityButtons = abButtons.ToArray();

			// Only a PlayerShipDuo has secondary slots. Other ships get empty arrays rather than
			// null, so WriteData writes a zero count and later loops simply do nothing.
			if ( pShip is PlayerShipDuo )
			{
				var duo = pShip as PlayerShipDuo;

				var abLegacyNames2 = new List<string>();
				var abIDs2 = new List<ushort>();
				var abButtons2 = new List<byte>();

				for ( int i = 0; i < duo.SecondaryAbilityNodes.Length; i++ )
				{
					if ( duo.SecondaryAbilityNodes[ i ].Ability != null )
					{
						abLegacyNames2.Add( AbilityManager.Abilities[ duo.SecondaryAbilityNodes[ i ].Ability.ID ].LegacyName );
						abIDs2.Add( duo.SecondaryAbilityNodes[ i ].Ability.ID );
						abButtons2.Add( ( byte )duo.SecondaryAbilityNodes[ i ].Button.Type );
					}
				}

				SecondaryAbilityLegacyNames = abLegacyNames2.ToArray();
				SecondaryAbilityIDs = abIDs2.ToArray();
				SecondaryAbilityButtons = abButtons2.ToArray();
			}
			else
			{
				SecondaryAbilityLegacyNames = new string[ 0 ];
				SecondaryAbilityIDs = new ushort[ 0 ];
				SecondaryAbilityButtons = new byte[ 0 ];
			}
		}

		/// <summary>
		/// Shared by every instance and used only by Clone; the writer and reader both wrap this
		/// one stream.
		/// </summary>
		private static MemoryStream Stream = new MemoryStream();
		private static BinaryWriter Writer = new BinaryWriter( Stream );
		private static BinaryReader Reader = new BinaryReader( Stream );

		/// <summary>
		/// Expects the template name to come first, as WriteDataWithTemplateName writes it.
		/// </summary>
		public static HullTemplateData Load( BinaryReader reader )
		{
			return new HullTemplateData( reader.ReadString(), reader );
		}

		/// <summary>
		/// Writes no template name; Load and the reader constructor take it separately. Each count
		/// is cast to byte, so a list must stay at 255 entries or fewer to read back correctly.
		/// </summary>
		public void WriteData( BinaryWriter writer )
		{
			// write the hull legacy name
			writer.Write( LegacyName );

			// write equipment tuple
			writer.Write( ( byte )EquipmentLegacyNames.Length );
			for ( int i = 0; i < EquipmentLegacyNames.Length; i++ )
			{
				writer.Write( EquipmentLegacyNames[ i ] );
			}

			// write the primary ability tuple
			writer.Write( ( byte )PrimaryAbilityLegacyNames.Length );
			for ( int i = 0; i < PrimaryAbilityLegacyNames.Length; i++ )
			{
				writer.Write( PrimaryAbilityLegacyNames[ i ] );
				// The button follows its own name, the same interleaving the reader constructor
				// expects.
				writer.Write( PrimaryAbilityButtons[ i ] );
			}

			// write the secondary ability tuple
			writer.Write( ( byte )SecondaryAbilityLegacyNames.Length );
			for ( int i = 0; i < SecondaryAbilityLegacyNames.Length; i++ )
			{
				writer.Write( SecondaryAbilityLegacyNames[ i ] );
				writer.Write( SecondaryAbilityButtons[ i ] );
			}
		}

		public void WriteDataWithTemplateName( BinaryWriter writer )
		{
			writer.Write( TemplateName );
			WriteData( writer );
		}

		/// <summary>
		/// Copies the loadout by writing it into the shared stream, rewinding and reading it back
		/// under the new name. Because the copy is rebuilt from legacy names, any name missing from
		/// the lookup tables is dropped from the result.
		/// </summary>
		public HullTemplateData Clone( string name )
		{
			WriteData( Writer );
			// Writing leaves the position at the end, so without this rewind the reader would
			// start past the data.
			Reader.BaseStream.Position = 0;
			var result = new HullTemplateData( name, Reader );
			// This runs only after the read has finished, because the reader consumes the same
			// stream the writer filled.
			Writer.Clear();
			return result;
		}

		/// <summary>
		/// Rebuilds the ship from this loadout and throws if the hull does not match. It unequips
		/// everything, re-equips each stored ID, slots each stored ability, and then hands the
		/// template to the ship's automatic binding logic.
		/// </summary>
		public void ApplyDataToPlayerShip( PlayerShip ship )
		{
			if ( ship.Hull.ID != ID )
			{
				throw new ArgumentException( "Attempting to Apply Hull Template To Incorrect Hull." );
			}

			ship.UnEquipAll();
			for ( int i = 0; i < EquipmentIDs.Length; i++ )
			{
				ship.Equip( EquipmentManager.EquipmentByID[ EquipmentIDs[ i ] ] );
			}

			for ( int i = 0; i < PrimaryAbilityIDs.Length; i++ )
			{
				// Abilities the ship's Abilities dictionary does not contain are silently skipped.
				if ( ship.Abilities.ContainsKey( PrimaryAbilityIDs[ i ] ) )
				{
					ship.SlotPrimaryAbility( ship.Abilities[ PrimaryAbilityIDs[ i ] ], ( ButtonType )PrimaryAbilityButtons[ i ] );
				}
			}

			for ( int i = 0; i < SecondaryAbilityIDs.Length; i++ )
			{
				if ( ship.Abilities.ContainsKey( SecondaryAbilityIDs[ i ] ) )
				{
					ship.SlotSecondaryAbility( ship.Abilities[ SecondaryAbilityIDs[ i ] ], ( ButtonType )SecondaryAbilityButtons[ i ] );
				}
			}

			ship.DoAutomaticBindingLogic( this );
		}

		/// <summary>
		/// Equips items only, with no unequip first and no ability slotting, so it assumes the ship
		/// starts bare.
		/// </summary>
		public void ApplyToEmptyShip( Ship ship )
		{
			if ( ship.Hull.ID != ID )
			{
				throw new ArgumentException( "Attempting to Apply Hull Template To Incorrect Hull." );
			}

			for ( int i = 0; i < EquipmentIDs.Length; i++ )
			{
				ship.Equip( EquipmentManager.EquipmentByID[ EquipmentIDs[ i ] ] );
			}
		}

		public override string ToString()
		{
			return HullManager.Hulls[ ID ].Name + " - " + TemplateName;
		}

		/// <summary>
		/// Null-safe variant: it returns "N/A" instead of calling ToString on a null template.
		/// </summary>
		public static string ToString( HullTemplateData t )
		{
			if ( t == null )
			{
				return "N/A";
			}
			return t.ToString();
		}

		/// <summary>
		/// Marks the hull and every listed item unlocked and owned, applies this loadout to that
		/// hull's player ship and makes that ship active. If a name is given, it saves the active
		/// ship as a user template under that name.
		/// </summary>
		public void DoUnlockLogic( string userTemplateName = null, bool deleteConflict = false )
		{
			for ( int i = 0; i < EquipmentIDs.Length; i++ )
			{
				EquipmentManager.EquipmentByID[ EquipmentIDs[ i ] ].Unlocked = true;
				EquipmentManager.EquipmentByID[ EquipmentIDs[ i ] ].Owned = true;
			}
			HullManager.Hulls[ ID ].Unlocked = true;
			HullManager.Hulls[ ID ].Owned = true;

			Pilot.SetPrebuilt( null );
			// The hull is only switched to active after the loadout has been applied to its player
			// ship.
			ApplyDataToPlayerShip( HullManager.PlayerShips[ ID ] );
			HullManager.ActiveShip = HullManager.PlayerShips[ ID ];

			if ( userTemplateName != null )
			{
				// Without deleteConflict, an existing template of the same name is left in place
				// for AddHullTemplate to handle.
				if ( deleteConflict && HullManager.HullTemplates[ ID ].ContainsKey( userTemplateName ) )
				{
					HullManager.HullTemplates[ ID ].Remove( userTemplateName );
				}

				HullManager.AddHullTemplate( HullManager.ActiveShip, userTemplateName, HullManager.HullTemplates,
					HullManager.SaveUserHullTemplates, null );
			}
		}

		/// <summary>
		/// Fills output with a purchasable label for the hull if unowned and for each distinct
		/// unowned item, then a template fee line. It returns the total plex cost, with owned and
		/// total counting distinct components. Example: templateCost 500, hull unowned with
		/// FullCost 2000, equipment IDs [5,5,7] where 5 is owned and 7 is locked with Cost 300 and
		/// researchCost 100. That gives 500+2000+400=2900, owned=1, total=3.
		/// </summary>
		public int GetAllMissingComponents( List<UIControl> output, int researchCost, int templateCost, out int owned, out int total,
			UIGameScreen screen = null )
		{
			float XRatio = 0.1f;
			owned = 0;
			// Starts at 1 because the hull is always counted; equipment adds to it below.
			total = 1;
			output.Clear();
			int cost = templateCost;

			var h = HullManager.Hulls[ ID ];
			// This research suffix is appended only to labels of items not yet unlocked.
			var addon = " + (" + researchCost.AddCommasToNumber() + " Research)";

			if ( !h.Owned )
			{
				// A leading asterisk marks a hull that MissionManager reports as unlocked in a
				// mission.
				var label1 = new UILabel( ( MissionManager.UnlockedInMission( h ) ? "*" : "" ) + "[" + h.Name + "]: " + 
					h.Cost.AddCommasToNumber() + ( h.Unlocked ? "" : addon), screen )
				{
					Alignment = Alignment.Left,
					XMarginRatio = XRatio
				};

				output.Add( label1 );

				// The hull charges FullCost even though the label shows Cost; equipment instead
				// adds researchCost itself below.
				int itemCost = h.FullCost;
				cost += itemCost;

				var bhss = new UIEvent( () =>
				{
					// show hull description
					GameScreenManager.CreateHullInspect( h.ID, screen, label1 );
				} );

				label1.OnInspectionLogic = bhss;

				UIEvent confirmLogic = () =>
				{
					var confirm = GameScreenManager.CreatePopUp( screen, new UIScrollText( BlendType.Alpha, Alignment.Center,
						UIThemes.Standard, 0.03f, HullManager.GetAcquiredInCampaignWarning(h.ID) +
						"Purchase [" + h.Name + "] for [" + itemCost.AddCommasToNumber() + "] plex?", screen ), 
					  0.25f, true, label1, UIManager.SafeArea.ScaleFromCenter( 0.65f, 0.25f ), "Confirm", "Cancel" );

					// Buying deducts plex, saves pilot and unlock data, closes the popup and
					// rebuilds the purchase body for this template.
					confirm.Buttons[ "Confirm" ].OnSelectLogic = () =>
					{
						AudioManager.PlaySound( SBType.UI, "purchase" );
						h.Unlocked = true;
						h.Owned = true;
						Pilot.AdjustPlex( -itemCost );
						Pilot.Save();
						HullManager.SaveUnlockData();
						confirm.Back( true );
						HangerMainUIScreen.RefreshTemplateBuyBody( this );
					};

					confirm.OnExitLogic = () =>
					{
						UIManager.ResetCursorOvers();
					};
				};

				if ( h.Unlocked )
				{
					label1.SetForegroundColor( UIManager.HightlightColor );
				}

				// An unaffordable item is greyed out and never gets a select handler. This colour
				// is set after the highlight, so it overrides it.
				if ( itemCost > Pilot.Nums[ "Current Plex" ] )
				{
					label1.SetForegroundColor( new Color( 127, 127, 127, 255 ) );
				}
				else
				{
					label1.OnSelectLogic = confirmLogic;
				}
			}
			else
			{
				owned++;
			}

			var seenEquipment = new List<ushort>();

			for ( int i = 0; i < EquipmentIDs.Length; i++ )
			{
				var e = EquipmentManager.EquipmentByID[ EquipmentIDs[ i ] ];

				// Repeated IDs are priced and counted once, so a template holding two of one item
				// lists it a single time.
				if ( !seenEquipment.Contains( e.ID ) )
				{
					if ( !e.Owned )
					{
						var label1 = new UILabel( ( MissionManager.UnlockedInMission( e ) ? "*" : "" ) + "[" + e.Name + "]: " +
							e.Cost.AddCommasToNumber() + ( e.Unlocked ? "" : addon ), screen )
						{
							Alignment = Alignment.Left,
							XMarginRatio = XRatio
						};

						output.Add( label1 );

						int itemCost = e.Cost + (e.Unlocked ? 0 : researchCost);
						cost += itemCost;

						var bes = new UIEvent( () =>
						{
							GameScreenManager.CreatePopUp( screen, new UIEquipmentInfo( e.ID, ( byte )e.EquipSlot, UIThemes.Standard, screen ), 
								0.075f, false, label1, UIManager.SafeArea.ScaleFromCenter( 0.5f, 1.0f ) );
						} );

						label1.OnInspectionLogic = bes;

						UIEvent confirmLogic = () =>
						{
							var confirm = GameScreenManager.CreatePopUp( screen, new UIScrollText( BlendType.Alpha, Alignment.Center,
								UIThemes.Standard, 0.03f, EquipmentManager.GetAcquiredInCampaignWarning( e.ID ) +"Purchase [" + e.Name + "] for [" + itemCost.AddCommasToNumber() + "] plex?",
								screen ), 0.25f, true, label1, UIManager.SafeArea.ScaleFromCenter( 0.65f, 0.25f ), "Confirm", "Cancel" );

							confirm.Buttons[ "Confirm" ].OnSelectLogic = () =>
							{
								AudioManager.PlaySound( SBType.UI, "purchase" );
								e.Unlocked = true;
								e.Owned = true;
								Pilot.AdjustPlex( -itemCost );
								Pilot.Save();
								EquipmentManager.SaveUnlockData();
								confirm.Back( true );
								HangerMainUIScreen.RefreshTemplateBuyBody( this );
							};

							confirm.OnExitLogic = () =>
							{
								UIManager.ResetCursorOvers();
							};
						};

						if ( e.Unlocked )
						{
							label1.SetForegroundColor( UIManager.HightlightColor );
						}

						if ( itemCost > Pilot.Nums[ "Current Plex" ] )
						{
							label1.SetForegroundColor( new Color( 127, 127, 127, 255 ) );
						}
						else
						{
							label1.OnSelectLogic = confirmLogic;
						}
					}
					else
					{
						owned++;
					}
					total++;
					seenEquipment.Add( e.ID );
				}
			}
			// The fee line has no inspection or select logic and is not part of the returned cost
			// beyond the initial templateCost.
			output.Add( new UILabel( "Template Fee: " + templateCost.AddCommasToNumber() + " plex", null )
			{
				Alignment = Alignment.Left,
				XMarginRatio = XRatio
			} );
			return cost;
		}

		/// <summary>
		/// Compares template name, hull ID and equipment IDs in order; the abilities and their
		/// buttons are not compared.
		/// </summary>
		public bool IsSame( HullTemplateData data )
		{
			if ( TemplateName != data.TemplateName )
			{
				return false;
			}
			if ( ID != data.ID )
			{
				return false;
			}
			if ( EquipmentIDs.Length != data.EquipmentIDs.Length )
			{
				return false;
			}
			for ( int i = 0; i < EquipmentIDs.Length; i++ )
			{
				if ( EquipmentIDs[ i ] != data.EquipmentIDs[ i ] )
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Writes the template (with its name) and a tinted hull preview PNG to the local workshop
		/// folder. It then appends a counted equipment list to the description and publishes both
		/// files.
		/// </summary>
		public void PublishToSteam( VoidDelegate onSucces = null, VoidDelegate onFailure = null, string description = "", 
			ERemoteStoragePublishedFileVisibility visibility = ERemoteStoragePublishedFileVisibility.Public )
		{
			var hull = HullManager.Hulls[ ID ];

			// The file name starts with the persona name and an underscore, which GetCreator
			// relies on to recover the creator.
			var fileName = CommunityExpressNS.CommunityExpress.Instance.User.PersonaName + "_" + hull.Name + "_" + TemplateName;
			// force valid filename, steam won't even try to publish if the filename is invalid
			fileName = fileName.MakeValidFilename();
			StorageManager.WriteFileToWorkshop( fileName, ( c ) =>
			{
				WriteDataWithTemplateName( c.Writer );
			} );

			var previewPath = fileName + ".png";
			StorageManager.WriteFileToWorkshop( previewPath, ( c ) =>
			{
				PostProcessManager.DrawToPNG( c.FStream, StorageManager.PreviewResolution, StorageManager.PreviewResolution,
					Color.Multiply( DrawUtil.ArchetypeTints[ hull.Archetype ], 0.25f ), () =>
					{
						UIManager.DrawHullPreview( ID );
					} );
			} );

			// One name is added per equipped ID, duplicates included, before CreateCountedList is
			// applied.
			var equipment = new List<string>();
			for ( int i = 0; i < EquipmentIDs.Length; i++ )
			{
				equipment.Add( EquipmentManager.EquipmentByID[ EquipmentIDs[ i ] ].Name );
			}
			var full = equipment.CreateCountedList();
			if ( full.Count > 0 )
			{
				// The extra newline leaves a blank line between the user's text and the equipment
				// list.
				description += "\n";
				for ( int i = 0; i < full.Count; i++ )
				{
					description += "\n" + full[ i ];
				}
			}

			StorageManager.PublishToSteam(
				StorageManager.LocalWorkshop.Container.Path + @"\" + fileName,
				"WorkshopFiles",
				hull.Name + " - " + TemplateName,
				description,
				previewPath,
				visibility,
				EWorkshopFileType.k_EWorkshopFileTypeCommunity,
				onSucces,
				onFailure,
				hull.Name
			);
		}

		/// <summary>
		/// Takes the text after the first '/', then everything before its first '_'. For
		/// "dir/Name_Hull_T" this yields "Name"; a persona name containing '_' is cut at it.
		/// </summary>
		public static string GetCreator( PublishedFile file )
		{
			return file.FileName.Split( new[] { '/' }, 2 ).Last().Split( '_' ).First().RemoveInvalidGlyphs();
		}

		/// <summary>
		/// Sums the cost of unowned parts that MissionManager reports as unlockable in a mission:
		/// the hull at FullCost and each distinct item at Cost plus ForcedResearchCost if still
		/// locked. It returns a warning ending in "||" when the sum is positive, otherwise an empty
		/// string.
		/// </summary>
		public string GetFullPurchaseWarning()
		{
			int total = 0;
			var hull = HullManager.Hulls[ ID ];
			if ( !hull.Owned && MissionManager.UnlockedInMission( hull ) )
			{
				total += hull.FullCost;
			}
			var seen = new List<ushort>();
			for ( int i = 0; i < EquipmentIDs.Length; i++ )
			{
				var e = EquipmentManager.EquipmentByID[ EquipmentIDs[ i ] ];
				if ( !seen.Contains( e.ID ) )
				{
					if ( !e.Owned && MissionManager.UnlockedInMission( e ) )
					{
						total += e.Cost + ( e.Unlocked ? 0 : HangerMainUIScreen.ForcedResearchCost );
					}
					seen.Add( e.ID );
				}
			}
			if ( total > 0 )
			{
				return "Warning! You can unlock [" + total.AddCommasToNumber() + "] plex worth of parts for this template " + 
					"by playing through the campaign.||";
			}
			return "";
		}
	}
}
