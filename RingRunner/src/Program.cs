/*
 * Runs the game inside a using block, so it is disposed when Run returns. Before that, it hooks a
 * handler for unhandled exceptions that writes the client version, the exception message and the
 * stack trace to a timestamped file in the user's crash log folder, then asks the game to exit.
 */
using System;
using System.IO;

namespace RingRunner
{
	static class Program
	{
		static void Main(string[] args)
		{
            AppDomain.CurrentDomain.UnhandledException += WriteCrashLog;

			using (RingRunnerGame game = new RingRunnerGame())
			{
				game.Run();
			}
		}

        public static void WriteCrashLog(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exception = e.ExceptionObject as Exception;

            // The time stamp runs down to the second, so two crashes in the same second share a
            // name, and FileMode.Create overwrites the first file.
            string name = "RR Crash Log " + DateTime.Now.ToString("MM-dd-yyyy_HH-mm-ss") + ".txt";
            Directory.CreateDirectory(CydeTia.Gameplay.ClientManager.GetUserCrashLogDir());
            FileStream file = File.Open(Path.Combine(CydeTia.Gameplay.ClientManager.GetUserCrashLogDir(), name), FileMode.Create);
            BinaryWriter writer = new BinaryWriter(file);
            string str = "[Version: " + CydeTia.Gameplay.ClientManager.Version + "] - ";
            str += "[" + exception.Message + "] ->";
            str += exception.StackTrace;
            // BinaryWriter.Write(string) puts a length prefix before the text, so the file does
            // not begin with plain characters.
            writer.Write(str);
            writer.Close();
            file.Close();

            CydeTia.Gameplay.ClientManager.Game.Exit();
        }
    }
}
