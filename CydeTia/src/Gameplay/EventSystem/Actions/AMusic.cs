/*
 * Event action that picks a random song from its names, leaving out the one already playing, and
 * plays it. The pick is kept in SongToPlay so the activation packet can tell receivers which song
 * to play. With no names it stops the music and sends an empty string, which receivers also treat
 * as stop.
 */
namespace CydeTia.Gameplay.EventSystem.Actions {

    using Audio;
    using System.IO;
    using System.Collections.Generic;
    using Util;

    public class AMusic : EventAction {
       
        public string[] Names;
        /// <summary>
        /// Static scratch list shared by every instance; DoActionLocal fills it and clears it
        /// within one call.
        /// </summary>
        private static List<string> ValidNames = new List<string>();

        private string SongToPlay;

        public AMusic(params string[] names) {
            Names = names;
            SongToPlay = "";
        }

        public override void DoActionLocal() {
            if(Names.Length > 0) {
                for (int i = 0; i < Names.Length; i++) {
                    // Example: with names {A, B} and A playing, only B is a candidate. If the only
                    // name is the active song, nothing plays and SongToPlay keeps its earlier
                    // value.
                    if(AudioManager.ActiveSong == null || Names[i] != AudioManager.ActiveSong.CueName) {
                        ValidNames.Add(Names[i]);
                    }
                }
                if(ValidNames.Count > 0) {
                    SongToPlay = ValidNames[ClientManager.Rand.Next(ValidNames.Count)];
                    AudioManager.PlaySong(SongToPlay);
                }
                ValidNames.Clear();
            }
            else {
                SongToPlay = "";
                AudioManager.StopMusic();
            }
        }

        public override void FinishedOnJoinLogic() {
            DoActionLocal();
        }

        public override void WriteActivationPacketWithoutHeader(BinaryWriter writer) {
            // An empty string in this packet means stop the music, as ReadActivationPacket shows.
            writer.Write(SongToPlay);
        }

        public override void ReadActivationPacket() {
            SongToPlay = NetManager.Reader.ReadString();
            if(SongToPlay != "") {
                AudioManager.PlaySong(SongToPlay);
            }
            else {
                AudioManager.StopMusic();
            }
        }

        public override EventAction Clone() {
            // The clone shares the Names array and starts with an empty SongToPlay.
            return new AMusic(Names);
        }

        public override string ToString() {
            return "[AMusic] - Songs: " + CollectionUtil.SmartToString(Names);
        }
    }
}
