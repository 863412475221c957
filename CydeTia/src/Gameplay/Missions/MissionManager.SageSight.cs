/*
 * Builds the Sage Sight mission: it picks the mission node, creates a Rostrum lights-out mission
 * and stores it in SageSight, then queues timed and chained events into Events. Three events fire
 * at fixed times at the start, and the rest are chained by name. When the chat named intro
 * finishes, the neurons are switched back and the music starts, and after a delay a hint comment
 * plays. An event named win starts the closing chat named end, and when that chat finishes, the
 * mission ends and an equipment bonus is granted.
 */
#region Using Statements
using System;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Factions;
using CydeTia.Gameplay.Buffs;
using CydeTia.Gameplay.Items;
using CydeTia.Gameplay.Items.Equip;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.EventSystem.Triggers;
using CydeTia.Gameplay.EventSystem.Actions;
using CydeTia.Gameplay.EventSystem.Actions.Bonuses;


using CydeTia.Graphics;
using CydeTia.Graphics.ThreeDimensional;
using CydeTia.Graphics.ThreeDimensional.Models;
using CydeTia.Util;
using CydeTia.Util.DataStructures;


using CydeTia.GUI;
using CydeTia.GUI.DialogueSystem;
#endregion

namespace CydeTia.Gameplay.Missions
{
    public static partial class MissionManager
    {
        #region Hard-coded Missions
        public static void InitSageSight()
        {
            CurrentMissionNodeName = "Bozeman";

            SageSight = CreateRostrumLightsOutMission("Sage Sight", 3, true, 100000000, false);

            // At time 0, neuron_c and neuron_e get ANeuron with false and the host gets the
            // CinLock buff with argument 4. The intro chat's follow-up passes true for the same
            // two neurons.
            Events.Add(new GEvent(null, 0, 1, new TTime(0), new EventAction[] { new ANeuron(false, "neuron_c", "neuron_e"), new ABuff(ETargets.Host, 4, BuffManager.State_CinLock) }));
            // An empty track list is passed here, before the intro chat starts at time 3.
            Events.Add(new GEvent(null, 0, 1, new TTime(1), new AMusic(new string[0])));
            Events.Add(new GEvent(null, 0, 1, new TTime(3), new AChat(new Chat("There's nothing invisible in this universe, but even Polyhapterans, with our 120 senses, aren't equipped to see everything.", Personas.Hapty), new Chat("It's easiest to perceive energy, and so it follows that thread, with its infinite flow of power, should shine like a beacon.", Personas.Hapty), new Chat("And it does if we peel back the layers of the Subrostral sheath that keeps it in a dimension beyond common perception.", Personas.Hapty)) { Name = "intro" }));
            // TChatF matches the Name set on the AChat, so renaming either one breaks this chain.
            Events.Add(new GEvent(null, 0, 1, new TChatF("intro"), new ANeuron(true, "neuron_c", "neuron_e"), new AMusic("nightOrDay"), new AMusic("subrostrum")));
            // This event shares the intro trigger but carries TriggerDelay 3, so the hint comes
            // after the neuron and music changes.
            Events.Add(new GEvent("proverb", 0, 1, new TChatF("intro"), new AComment(new Chat("Half of everything we perceive is in our minds...", Personas.Hapty), new Chat("It's just difficult to know which half.", Personas.Hapty), new Chat("Only when all particles shine in harmony will the truth be revealed.", Personas.Hapty))) { TriggerDelay = 3f });
            // This fires 4 after the event named win, and its chat is named end for the two events
            // that follow.
            Events.Add(new GEvent(null, 0, 1, new TEventF("win"), new AChat(new Chat("You can find any threaded being in the universe this way, even a machine if it's powered by a threaded core.", Personas.Hapty), new Chat("The only exception, I'm afraid, is Solipso, for he alone has developed a technique to hide his thread: \"The Black Worm,\" he calls it.", Personas.Hapty), new Chat("He tried to teach it to me once. The process is similar to this macro, and involves adding another layer to your thread's sheath.", Personas.Hapty), new Chat("I must have meditated on it for a Subrostral year, but it was too complicated.", Personas.Hapty), new Chat("Between you and me, I believe his mastery of The Black Worm is the real reason the CIR pursues him, not because he's the symbolic figurehead of the free-Sage movement.", Personas.Hapty), new Chat("So if this won't work on Solipso, why teach it to me?", Personas.You), new Chat("Because his technique takes great focus, he won't always be maintaining the cloak.", Personas.Hapty), new Chat("At all other times, his thread will shine like a star.", Personas.Hapty)) { Name = "end" }) { TriggerDelay = 4f });
            // The 1 delay gives the mission end a short gap after the end chat.
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new AMissionEnd(FriendlyFaction, null, null, true)) { TriggerDelay = 1f });
            // No TriggerDelay is set here, unlike the mission end, and the bonus gives
            // Cor_SightMacro to the host.
            Events.Add(new GEvent(null, 0, 1, new TChatF("end"), new ABonusEQ(ETargets.Host, null, EquipmentManager.Cor_SightMacro.ID, null)));
        }
        #endregion
    }
}
