// Stands in for XNA 3.1's XACT audio (Microsoft.Xna.Framework.Audio). Not Microsoft's code.
// The engine, wave bank and sound bank read the placeholder files that stubs/ContentTool/Xact.cs
// writes (paths relative to the program's folder): the .xgs lists the categories, the .xsb the cue
// names, one a line ("NAME" or "NAME loop"). Nothing is heard: the waves are blank, so a cue that
// does not loop has finished by the engine's next Update, and a looping one plays until stopped.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions
    {
        AsAuthored,
        Immediate
    }

    public class AudioEngine
    {
        internal readonly Dictionary<string, float> CategoryVolumes = new Dictionary<string, float>();
        internal readonly List<Cue> PlayingCues = new List<Cue>();

        public AudioEngine(string settingsFile)
        {
            foreach (string name in ReadLines(settingsFile)) CategoryVolumes[name] = 1.0f;
        }

        public AudioCategory GetCategory(string name)
        {
            if (!CategoryVolumes.ContainsKey(name)) throw new InvalidOperationException("No category named " + name + ".");
            return new AudioCategory(this, name);
        }

        public void Update()
        {
            for (int i = PlayingCues.Count - 1; i >= 0; i--)
            {
                if (!PlayingCues[i].IsLooped) PlayingCues[i].Stop(AudioStopOptions.Immediate);
            }
        }

        internal static string FullPath(string path) { return Path.Combine(AppContext.BaseDirectory, path.Replace('\\', '/')); }

        internal static string[] ReadLines(string path)
        {
            List<string> lines = new List<string>();
            foreach (string line in File.ReadAllLines(FullPath(path)))
            {
                if (line.Trim().Length > 0) lines.Add(line.Trim());
            }
            return lines.ToArray();
        }
    }

    public struct AudioCategory
    {
        readonly AudioEngine engine;
        readonly string name;

        internal AudioCategory(AudioEngine engine, string name) { this.engine = engine; this.name = name; }

        public void SetVolume(float volume) { engine.CategoryVolumes[name] = volume; }
    }

    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
            string path = AudioEngine.FullPath(nonStreamingWaveBankFilename);
            if (!File.Exists(path)) throw new FileNotFoundException("No wave bank at " + path + ".", path);
        }
    }

    public class SoundBank
    {
        readonly AudioEngine engine;
        readonly Dictionary<string, bool> cueLoops = new Dictionary<string, bool>();

        public SoundBank(AudioEngine audioEngine, string filename)
        {
            engine = audioEngine;
            foreach (string line in AudioEngine.ReadLines(filename))
            {
                string[] parts = line.Split(' ');
                cueLoops[parts[0]] = parts.Length > 1 && parts[1] == "loop";
            }
        }

        public Cue GetCue(string name)
        {
            bool loop;
            if (!cueLoops.TryGetValue(name, out loop)) throw new InvalidOperationException("The sound bank has no cue named " + name + ".");
            return new Cue(engine, name, loop);
        }
    }

    public class Cue : IDisposable
    {
        readonly AudioEngine engine;

        internal Cue(AudioEngine engine, string name, bool loop) { this.engine = engine; Name = name; IsLooped = loop; }

        internal bool IsLooped { get; private set; }
        public string Name { get; private set; }
        public bool IsPlaying { get; private set; }
        public bool IsStopped { get; private set; }

        public void Play()
        {
            IsPlaying = true;
            engine.PlayingCues.Add(this);
        }

        public void Stop(AudioStopOptions options)
        {
            IsPlaying = false;
            IsStopped = true;
            engine.PlayingCues.Remove(this);
        }

        public void Dispose() { Stop(AudioStopOptions.Immediate); }
    }
}
