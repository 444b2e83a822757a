/*
 * Keeps one shared audio component that stores sound effects as one reusable SoundEffectInstance
 * per alias and songs per alias, and plays, stops and pauses them through static methods.
 * Initialize must run first, because every static member reads the single instance it creates.
 * LoadSounds fills the effect dictionary, including the four titles IsBGM treats as background
 * music; these play through SoundEffectInstance with looping on, while Songs go through
 * MediaPlayer via PlayMusic. Loudness comes from a six-step table, indexed either by an explicit
 * argument or by the seVolume and bgmVolume values in the shared Config.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace Quarriers
{
    /// <summary>
    /// 音マネジャー。
    ///   SEを[soundBank] , BGMを[musicBank]辞書に格納する。
    /// </summary>
    public class AudioManager : GameComponent
    {
        /// <summary>
        /// Null until Initialize runs; the static methods dereference it without a check, so
        /// calling them earlier throws NullReferenceException.
        /// </summary>
        private static AudioManager audioManager = null;  // 音マネジャーインスタンス。
        // 音の置き場フォルダの場所示す文字列。
        private static readonly string soundAssetLocation = "Sounds/";

        /// <summary>
        /// Indices into the volume table rather than volumes: 3 gives 0.3f for effects and 2 gives
        /// 0.2f for background music.
        /// </summary>
        private static readonly int defaultSEVolume = 3;
        private static readonly int defaultBGMVolume = 2;

        /// <summary>
        /// Shared by all callers; Initialize overwrites its seVolume and bgmVolume with the
        /// defaults on every call, while bgmNo is left as it was.
        /// </summary>
        public static SaveConfig Config = new SaveConfig();

        // プレイヤーが選んだ音量の設定値の要素数分保存する配列。
        private static readonly float[] volume = new float[] { 0, 0.1f, 0.2f, 0.3f, 0.5f, 0.8f };

        // 効果音クリップを保存する辞書。
        private Dictionary<string, SoundEffectInstance> soundBank;
        // 音楽クリップを保存する辞書。
        private Dictionary<string, Song> musicBank;

        // 音マネジャーインスタンスを返す読み取り専用のインスタンスプロパティ。
        public static AudioManager Instance
        {
            get { return audioManager; }
        }

        // 音マネジャー専用のコンストラクタ。
        // このコンストラクタは、非公開。
        private AudioManager(Game game) : base(game) { }

        // 音マネジャーを、引数で貰った[game]を使って初期化する。
        public static void Initialize(Game game)
        {
            audioManager = new AudioManager(game);                          // 音マネジャーインスタンスを生成。
            audioManager.soundBank = new Dictionary<string, SoundEffectInstance>();      // 効果音のクリップ用辞書を生成。
            audioManager.musicBank = new Dictionary<string, Song>();        // 音楽クリップ用辞書を生成。

            // Registers the component with the game so that it shares the game's lifetime, which
            // is what leads to the Dispose override below.
            game.Components.Add(audioManager);                              // 音マネジャーをゲームコンポーネントに加える。

            // 音量のConfigを既定値に設定
            Config.seVolume = (byte)defaultSEVolume;
            Config.bgmVolume = (byte)defaultBGMVolume;
        }

        // 音を、引数で貰った[contentName]を使ってロードする。
        // ここでは、音の具体的な中身より、音の名前を扱う。
        // [contentName]:音素材のファイル名。
        // [alias]:音素材に別名を付けてるときには、その名前を使う。
        // SE
        public static void LoadSound(String contentName, String alias)
        {
            // キー「　alias　」が辞書に含まれているか否か確認する。
            if (!audioManager.soundBank.ContainsKey(alias))
            {
                // キー「　alias　」が辞書に含まれていないとき。

                // [contentName]に対応するサウンドをコンテントリソースマネジャーから読み込む。
                SoundEffect soundEffect = audioManager.Game.Content.Load<SoundEffect>(soundAssetLocation + contentName);
                // サウンドインスタンスをもらう。
                SoundEffectInstance soundEffectInstance = soundEffect.CreateInstance();
                // サウンドインスタンス[soundEffectInstance]を辞書に加える。
                audioManager.soundBank.Add(alias, soundEffectInstance);
            }
        }

        // 音楽を、引数で貰った[contentName]を使ってロードする。
        // [contentName]:音素材のファイル名。
        // [alias]:音素材に別名を付けてるときには、その名前を使う。
        // BGM
        public static void LoadSong(String contentName, String alias)
        {
            // [contentName]のミュージックをコンテントリソースマネジャーから読み込む。
            Song song = audioManager.Game.Content.Load<Song>(soundAssetLocation + contentName);

            // The song is loaded before this check, so a duplicate alias still goes through
            // Content.Load, but the dictionary keeps the first song added under that name.
            if (!audioManager.musicBank.ContainsKey(alias))
            {
                audioManager.musicBank.Add(alias, song);
            }
        }


        // 全ての必要効果音をクリップに登録・格納するメソッド。
        public static void LoadSounds()
        {
            // プレイヤー
            LoadSound("HighScore", "HighScore");            // HighScoreが出た時
            // Every alias equals its asset name, so the name passed to PlaySound is the asset name
            // under "Sounds/". A repeated alias is skipped before loading, so the first asset
            // loaded under a name is the one kept.
            LoadSound("Attack", "Attack");                  // 攻撃(攻撃されたとき)
            LoadSound("AshigaruAttack", "AshigaruAttack");  // 攻撃(こちらが攻撃するとき)
            LoadSound("NextLevel", "NextLevel");            // 次のステージのとき
            LoadSound("Normal", "Normal");                  // コンビニで正規のもの
            LoadSound("Caution", "Caution");                // コンビニで正規でないもの
            LoadSound("Pause", "Pause");                    // ポーズ
            LoadSound("ThrowKunai", "ThrowKunai");          // 忍者のボタンを押したとき
            LoadSound("GetEnergy", "GetEnergy");            // 忍者が、エナジーに当たった時
            LoadSound("KunaiHitEnemy", "KunaiHitEnemy");    // クナイが敵にあたった時
            LoadSound("ShootSound", "ShootSound");          // 戦車の射撃音
            LoadSound("Open", "Open");                      // コンビニで開けた時
            LoadSound("Cure", "Cure");                      // ヘルスが回復した時
            LoadSound("Clothes", "Clothes");                // 忠犬が変身したとき
            LoadSound("Beep", "Beep");                      // 忠犬が変身した直後
            LoadSound("Found", "Found");                    // 忠犬が見つかった時
            LoadSound("Poison", "Poison");                  // ヒット及毒ガス吸った時
            LoadSound("NoEnergy", "NoEnergy");              // エナジーなし
            LoadSound("Select", "Select");                  // 列のセレクトオブジェクト
            LoadSound("Quarrying", "Quarrying");            // 採掘
            LoadSound("Drop", "Drop");                      // ブロック着地
            LoadSound("BrokenBlock", "BrokenBlock");        // 壊すとき
            LoadSound("EnergyLost", "EnergyLost");          // エナジー紛失
            LoadSound("CrushMonster", "CrushMonster");      // モンスターを潰したとき
            LoadSound("Growing", "Growing");                // 戦車の変形
            LoadSound("Jump", "Jump");                        // ジャンプ時
            LoadSound("Teleport", "Teleport");                // 忠犬の穴に入った時
            LoadSound("Unari", "Unari");                    // 中行本物
            LoadSound("Clear", "Clear");                    // クリアしたとき(プログレスバーがゼロになった時)
            LoadSound("ClearTutorial", "ClearTutorial");   // クリアしたとき(プログレスバーがゼロになった時)
            LoadSound("Fall", "Fall");                        // 落ちるとき
            LoadSound("Collision", "Collision");             // プレイヤーと敵がぶつかった時
            LoadSound("Conversion", "Conversion");            // 戦車の変換時
            // These three, together with "warning", are the titles IsBGM recognises, so playing
            // them through PlaySound(name, index) switches on looping.
            LoadSound("startGame", "startGame");            // 愉快なBGM
            LoadSound("sad", "sad");                        // Configurationで愉快でないBGM
            LoadSound("takeABreak", "takeABreak");            // Configurationで休憩BGM
            LoadSound("warning", "warning");                // 警告BGM
            LoadSound("Fire", "Fire");
            LoadSound("Defeat", "Defeat");                    // ボス撃破時
        }

        // 全ての必要楽曲を、クリップに登録・格納するメソッド。
        public static void LoadMusic()
        {

        }

        // 鍵[soundName]を指定することによってクリップに格納してある音を返すインデクサー。
        public SoundEffectInstance this[String soundName]
        {
            get
            {
                // Reads the static instance rather than this one, and returns null for an unknown
                // name instead of throwing KeyNotFoundException.
                if (audioManager.soundBank.ContainsKey(soundName))
                {
                    return audioManager.soundBank[soundName];
                }
                return null;
            }
        }

        // クリップの中から[soundName]の音を再生する。
        // [soundName]:音素材のファイル名。
        public static void PlaySound(String soundName)
        {
            // -1 lies outside 0..5, so the volume is taken from Config rather than from an
            // explicit step.
            PlaySound(soundName, -1);
        }

        // クリップの中から[soundName]の音を再生する。
        // SE
        // [soundName]:音素材のファイル名。
        public static void PlaySound(String soundName, int index)
        {
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                bool isBGM = IsBGM(soundName);
                // Fallback loudness used when neither the index nor the Config value is within the
                // table's six entries.
                float volumeControl = 0.3f;

                // Background titles are switched to looping the first time they are played here;
                // this overload never turns looping off, but the bool overload can.
                if (isBGM && !audioManager.soundBank[soundName].IsLooped)
                {
                    audioManager.soundBank[soundName].IsLooped = true;
                }

                // An explicit step takes precedence over Config: index 4 gives 0.5f, while 6 or -1
                // falls through to the Config branch.
                if (0 <= index && index < 6)
                {
                    volumeControl = volume[index];
                }
                else
                {
                    if (isBGM)
                    {
                        // For example, a bgmVolume of 2 selects 0.2f and 5 selects 0.8f; a value
                        // of 6 or more leaves the 0.3f fallback.
                        if (0 <= Config.bgmVolume && Config.bgmVolume < 6)
                        {
                            volumeControl = volume[Config.bgmVolume];
                        }
                    }
                    else
                    {
                        if (0 <= Config.seVolume && Config.seVolume < 6)
                        {
                            volumeControl = volume[Config.seVolume];
                        }
                    }
                }
                // Volume is set again on every play because the instance is shared, and an earlier
                // call through another overload may have left a different level on it.
                audioManager.soundBank[soundName].Volume = volumeControl;
                audioManager.soundBank[soundName].Play();
            }
        }

        /// <summary>
        /// Sets looping to exactly the requested value in both directions, for background and
        /// effect titles alike; unlike the index overload, the volume always comes from Config.
        /// </summary>
        public static void PlaySound(String soundName, bool isLooped)
        {
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                if (audioManager.soundBank[soundName].IsLooped != isLooped)
                {
                    audioManager.soundBank[soundName].IsLooped = isLooped;
                }

                float volumeControl = 0.3f;
                if (IsBGM(soundName))
                {
                    if (0 <= Config.bgmVolume && Config.bgmVolume < 6)
                    {
                        volumeControl = volume[Config.bgmVolume];
                    }
                }
                else
                {
                    if (0 <= Config.seVolume && Config.seVolume < 6)
                    {
                        volumeControl = volume[Config.seVolume];
                    }
                }
                audioManager.soundBank[soundName].Volume = volumeControl;
                audioManager.soundBank[soundName].Play();
            }
        }

        // クリップの中から[soundName]の音を止める。
        // [soundName]:音素材のファイル名。
        public static void StopSound(String soundName)
        {
            if (audioManager.soundBank.ContainsKey(soundName))
            {
                // An unknown name is ignored, so stopping a sound that was never loaded does
                // nothing.
                audioManager.soundBank[soundName].Stop();
            }
        }

        // クリップの中の全ての音を止める。
        public static void StopSounds()
        {
            foreach (SoundEffectInstance instance in audioManager.soundBank.Values)
            {
                // Instances that are already stopped are skipped, and every playing or paused one
                // is stopped.
                if (instance.State != SoundState.Stopped)
                {
                    instance.Stop();
                }
            }
        }

        // クリップの中の全ての音を一時停止、もしくは再開する。
        // [resumeSounds]：一時停止か再開かを選ぶ。 
        // true：再開する、false：一時停止する。
        public static void PauseResumeSounds(bool resumeSounds)
        {
            // When resuming, only paused instances are resumed; when pausing, only playing ones
            // are paused. Stopped instances are left alone either way.
            SoundState searchState = (resumeSounds) ? SoundState.Paused : SoundState.Playing;

            foreach (SoundEffectInstance instance in audioManager.soundBank.Values)
            {
                if (instance.State == searchState)
                {
                    if (resumeSounds)
                    {
                        instance.Resume();
                    }
                    else
                    {
                        instance.Pause();
                    }
                }
            }
        }

        // 音楽を再生する。
        // [musicSoundName]：音楽素材のファイル名。
        public static void PlayMusic(String musicSoundName)
        {
            if (audioManager.musicBank.ContainsKey(musicSoundName))
            {
                // Whatever MediaPlayer is currently playing is stopped before the new song starts,
                // so only one song plays at a time.
                if (MediaPlayer.State != MediaState.Stopped)
                {
                    MediaPlayer.Stop();
                }
                // Both MediaPlayer calls swallow their exception: if repeat cannot be set, the
                // song still starts, and if Play throws InvalidOperationException, nothing plays
                // and the caller is not told.
                try
                {
                    MediaPlayer.IsRepeating = true;
                }
                catch (UnauthorizedAccessException) { }

                try
                {
                    MediaPlayer.Play(audioManager.musicBank[musicSoundName]);
                }
                catch (InvalidOperationException) { }
            }
        }

        // 音楽を停止する。
        public static void StopMusic()
        {
            // Affects only MediaPlayer; looping background titles played as sound effects keep
            // running until StopSound or StopSounds is called.
            if (MediaPlayer.State != MediaState.Stopped)
            {
                MediaPlayer.Stop();
            }
        }

        // 響いてるBGM
        public static string GetCurrentBGM()
        {
            return GetBGMName(Config.bgmNo);
        }

        // indexに応じて、該当BGM情報を返す。
        public static string GetBGMName(int index)
        {
            // bgmNo 0 maps to "sad" and 1 to "startGame"; any other value, including negative
            // ones, gives "takeABreak", and "warning" is never returned.
            if (index == 0)
            {
                return "sad";
            }
            else if (index == 1)
            {
                return "startGame";
            }
            return "takeABreak";
        }

        // BGMになっている場合はtrue
        public static bool IsBGM(string title)
        {
            // The comparison is exact and case-sensitive, so these strings must match the aliases
            // used in LoadSounds.
            if (title == "sad" || title == "startGame" || title == "takeABreak" || title == "warning")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Disposes every effect instance and then nulls soundBank, so any later call that reads
        /// soundBank on this instance throws NullReferenceException; musicBank is not touched.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    foreach (KeyValuePair<string, SoundEffectInstance> kv in soundBank)
                    {
                        kv.Value.Dispose();
                    }
                    soundBank.Clear();
                    soundBank = null;
                }
            }
            finally
            {
                // Placed in finally so that the base component's disposal still runs if disposing
                // one of the instances throws.
                base.Dispose(disposing);
            }
        }
    }
}
