using System;
using System.IO;
using Player;

namespace Game.Tests
{
    /// <summary>Commands through the start program on one save folder, with what they printed.</summary>
    public class PlayerSession
    {
        private readonly StringWriter m_log = new StringWriter();

        /// <summary>A fresh temporary save folder if none is given; tutorialDone saves the tutorial as played, so a tap leads to the start screen.</summary>
        public PlayerSession(string saveFolder = null, bool tutorialDone = false)
        {
            SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "player-session-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(SaveFolder);
            if (tutorialDone)
            {
                File.WriteAllText(Path.Combine(SaveFolder, "BUCKET_DEFAULT.json"), "{\"ftue_first_play_complete\":true}");
            }
        }

        public string SaveFolder { get; }

        /// <summary>The start program; null until the first Run boots it.</summary>
        public Runner Runner { get; private set; }

        /// <summary>Everything printed so far.</summary>
        public string Log
        {
            get { return m_log.ToString(); }
        }

        /// <summary>Runs the commands, booting on the first call; returns what this call printed.</summary>
        public string Run(params string[] commands)
        {
            int start = m_log.GetStringBuilder().Length;
            TextWriter console = Console.Out;
            Console.SetOut(m_log);
            try
            {
                if (Runner == null)
                {
                    Runner = new Runner(m_log);
                    Runner.Boot(SaveFolder);
                }
                foreach (string command in commands)
                {
                    Runner.Execute(command);
                }
            }
            finally
            {
                Console.SetOut(console);
            }
            return Log.Substring(start);
        }
    }
}
