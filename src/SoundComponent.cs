/*
 * Loads XACT audio from fixed content paths and plays named cues, with the static Sound class
 * forwarding calls to one hooked component. Load must run before Update or Play, because both use
 * the engine and banks it creates. HookSoundComponent must run before Sound.Play.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace GameFinder
{
    public class SoundComponent : GameComponent
    {
        private AudioEngine audioEngine;
        private SoundBank soundBank;
        private WaveBank waveBank;
        public SoundComponent(Game game)
            : base(game)
        {
        }
        public void Load()
        {
            // The engine is created first because both banks are built on it.
            audioEngine = new AudioEngine("Content\\Audio\\audio.xgs");
            waveBank = new WaveBank(audioEngine, "Content\\Audio\\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, "Content\\Audio\\Sound Bank.xsb");            
        }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // The engine is pumped once per frame through the component's Update.
            audioEngine.Update();
        }
        public void Play(SoundID soundID)
        {
            // SoundID values without a case here play nothing.
            switch (soundID)
            {
                case SoundID.MoveSelection:
                    play("Scroll");
                    break;

                case SoundID.SelectGame:
                    play("Select");
                    break;

                case SoundID.SwitchMenus:
                    play("Switch");
                    break;
            }
        }
        private void play(string cueName)
        {
            soundBank.PlayCue(cueName);
        } 
    }
    public static class Sound
    {
        public static SoundComponent soundComponent;
        public static void HookSoundComponent(SoundComponent sc)
        {
            soundComponent = sc;
        }
        public static void Play(SoundID soundID)
        {
            soundComponent.Play(soundID);
        }
    }
}
